/*
 * Startup login screen: it hides the HealthKit button, shows the test-steps button only in debug
 * builds, and initialises the main-thread queue, crash reporting and network monitoring. A
 * non-empty tracker name saved in PlayerPrefs is reused at once, with the buttons hidden behind
 * the loading screen; otherwise the buttons stay visible.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoginPanel : MonoBehaviour {
	public Button jawbone;
	public Button googleFit;
	public Button healthKit;
	public Button fitBit;
	public Button testSteps;
	public Text loginngIn;
	public Text title;
	public Image loadingScreen;

	private void Start(){
		healthKit.gameObject.SetActive (false);

		// cheat button enables only on debug build
		if (Debug.isDebugBuild) {
			testSteps.gameObject.SetActive (true);
		}

		// Initialize dispatcher for threading dispatch and network monitoring
		MainThreadProcessQueue.Initialize();

		CrashReporter.Instance.GetCrashReports ();
		NetworkMonitor.Initialize ();

		// if login select has already been selected, automatically loads selected login
		if (PlayerPrefs.HasKey(TrackingServiceController.instance.PlayerPrefsTrackingServiceKey) && PlayerPrefs.GetString(TrackingServiceController.instance.PlayerPrefsTrackingServiceKey) != string.Empty) {
			this.OnTrackerSelected (PlayerPrefs.GetString (TrackingServiceController.instance.PlayerPrefsTrackingServiceKey));

			loginngIn.gameObject.SetActive (true);
			jawbone.gameObject.SetActive (false);
			googleFit.gameObject.SetActive (false);
			healthKit.gameObject.SetActive (false);
			fitBit.gameObject.SetActive (false);
			testSteps.gameObject.SetActive (false);
			title.gameObject.SetActive (false);
			loadingScreen.gameObject.SetActive (true);
		}
	}

	/// <summary>
	/// Wraps the service name in DataTrackingArgs and hands it, together with this panel, to the
	/// tracking controller.
	/// </summary>
	public void OnTrackerSelected ( string serviceName ) {
		DataTrackingArgs dta = new DataTrackingArgs();
		dta.DataServiceName = serviceName;
		TrackingServiceController.instance.InitDataController( this, dta );
	}
}
