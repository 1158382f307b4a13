/*
 * Part of the start: the Login scene, as its scene file would hold it. The tracker buttons, and
 * the objects that stay for the whole game: the data manager with its two connections (remote,
 * then local), the tracking service controller, the crash reporter and the Facebook controller.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds the Login scene in code: the tracker choice UI, its popups and the data, tracking, crash
/// and social service objects.
/// </summary>
static class LoginScene
{
	public static void Build()
	{
		new GameObject("EventSystem").AddComponent<EventSystem>();

		GameObject canvas = Ui.Canvas("LoginCanvas");
		GameObject panelObject = Ui.Rect(canvas.transform, "LoginPanel", 0, 0, 720, 1280);
		LoginPanel panel = panelObject.AddComponent<LoginPanel>();
		panel.title = Ui.Text(panelObject.transform, "Title", 0, 450, 600, 80, "Choose your step tracker");
		// The tracker buttons step down by 130 from y = 250. Being 100 pixels tall, they leave
		// 30-pixel gaps.
		panel.fitBit = TrackerButton(panel, "FitBitButton", 250, "FitBit");
		panel.jawbone = TrackerButton(panel, "JawboneButton", 120, "Jawbone");
		panel.googleFit = TrackerButton(panel, "GoogleFitButton", -10, "GoogleFit");
		panel.healthKit = TrackerButton(panel, "HealthKitButton", -140, "HealthKit");
		panel.testSteps = TrackerButton(panel, "TestStepsButton", -270, "TestSteps");
		// The test-steps button exists, but it starts hidden.
		panel.testSteps.gameObject.SetActive(false);
		panel.loginngIn = Ui.Text(panelObject.transform, "LoggingIn", 0, 0, 400, 60, "Logging in...");
		panel.loginngIn.gameObject.SetActive(false);
		// The full-screen black loading screen is added after the buttons, so it covers them when
		// shown. It starts hidden.
		panel.loadingScreen = Ui.Image(panelObject.transform, "LoadingScreen", 0, 0, 720, 1280, Color.black);
		panel.loadingScreen.gameObject.SetActive(false);

		Popups.Build(canvas.transform);

		GameObject dataManager = new GameObject("DataManager");
		DataManager data = dataManager.AddComponent<DataManager>();
		Connection remote = Ui.Object("RemoteConnection", dataManager.transform, Vector3.zero).AddComponent<RemoteConnection>();
		Connection local = Ui.Object("LocalConnection", dataManager.transform, Vector3.zero).AddComponent<LocalConnection>();
		// The connections are children of the DataManager object. The array order sets which
		// connection comes first.
		data.Connections = new Connection[] { remote, local };

		new GameObject("TrackingServiceController").AddComponent<TrackingServiceController>();
		new GameObject("CrashReporter").AddComponent<CrashReporter>();
		FacebookAPIController facebook = new GameObject("FacebookAPIController").AddComponent<FacebookAPIController>();
		facebook.AppRequestMessage = "Come and keep a fish tank with me!";
		facebook.AppRequestTitle = "Invite friends";
	}

	/// <summary>
	/// Each button passes its own service string to OnTrackerSelected through a lambda that
	/// captures panel and service. The same string, looked up in DataControllerRegistry, gives the
	/// name that DataTrackingButtonScript shows in its empty label.
	/// </summary>
	static Button TrackerButton(LoginPanel panel, string name, float y, string service)
	{
		Button button = Ui.Button(panel.transform, name, 0, y, 420, 100, null, () => panel.OnTrackerSelected(service));
		DataTrackingButtonScript script = button.gameObject.AddComponent<DataTrackingButtonScript>();
		script.DataServiceName = DataControllerRegistry.GetName(service);
		script.buttonText = Ui.Text(button.transform, "Label", 0, 0, 420, 100, "");
		script.selectButton = button;
		return button;
	}
}
