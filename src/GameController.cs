/*
 * Scene bootstrap and lazily found singleton. Awake shows the splash, sets a Mono serializer
 * variable on iOS, applies a saved background photo and prepares ads. Start loads settings from
 * PlayerPrefs, logs in or signs up a Parse user, loads item, algae, save and social data, sends an
 * "open" analytics event, redeems Branch credits as money and hides the splash after two seconds.
 * On resume it refreshes lucky items, fish, tank dirt and plants. SaveGame and LoadSettings mirror
 * the GameProgress settings to and from PlayerPrefs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class GameController : MonoBehaviour
{
	public bool deletePlayerPrefAtStartForTutorial;
	public bool deletePlayerPref;

	public GameObject splashScreen;

	public Texture2D defaultTankBGTexture;

	DateTime lastAdTime;
	
	private static GameController instance = null;

	/// <summary>
	/// Falls back to searching the scene on first access. It returns null if no GameController
	/// exists.
	/// </summary>
	public static GameController Instance {
		get {
			if (instance == null) {
				instance = GameObject.FindObjectOfType<GameController> ();	
			}
			return instance;
		}
	}

	void Awake ()
	{
		//show splash
		splashScreen.SetActive (true);

	
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			// On iOS, Mono cannot generate code at runtime. This variable makes its serializer use
			// reflection instead.
			System.Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
		}
		if(DevicePhotoManager.Instance.LastSelectedPhoto!=null){
			// Goes through Instance, which resolves to this object or to another GameController
			// found in the scene.
			Instance.LoadSelectedBackground();
		}

		AdBuddizBinding.SetAndroidPublisherKey("YOUR_ANDROID_PUBLISHER_KEY");
		AdBuddizBinding.SetIOSPublisherKey("YOUR_IOS_PUBLISHER_KEY");
		
		// Requests a rewarded video and caches ads at launch, so they are ready before the first
		// request.
		AdBuddizBinding.RewardedVideo.Fetch();
		
		AdBuddizBinding.CacheAds();
		
		// lastAdTime starts at DateTime.MinValue, the earliest possible value.
		lastAdTime = DateTime.MinValue;
	}

	void Start ()
	{
		LoadSettings ();

		// The presence of the "first_time" key chooses between login and signup. The device
		// identifier serves as both the user name and the password.
		if (PlayerPrefs.HasKey ("first_time")) {
			DataManager.Instance.LoginParseUser (SystemInfo.deviceUniqueIdentifier, SystemInfo.deviceUniqueIdentifier);
		} else {
			DataManager.Instance.SingupParseUser (SystemInfo.deviceUniqueIdentifier, SystemInfo.deviceUniqueIdentifier);
		}
		
		// Item and algae data load before the save file is read.
		DataManager.Instance.LoadItemsData ();
		DataManager.Instance.LoadAlgaeData ();
		
		SaveLoad.Load ();
		// Saved social data is loaded only for accounts linked to Facebook. Other accounts get
		// fresh social data and are never asked for notifications.
		if (SaveLoad.gameData.playerData.mLinkedToFacebook) {
			SaveLoad.LoadSocialData ();
		} else {
			SaveLoad.InitializeSocialData ();
		}
		if (SaveLoad.gameData.playerData.mLinkedToFacebook) {
			SocialFeaturesManager.Instance.AskForNotifications();
		}

		string eventName = "open";
		Dictionary<string,object> attributes = new Dictionary<string, object>();
		attributes.Add("gold",SaveLoad.gameData.GetMoney()); // cuánto total de gold tenés
		attributes.Add("fish",SaveLoad.gameData.fishes.Count);  //cuántos tipos diferentes de fish tenés?
		// TotalDays is fractional. For example, 36 hours since the first login reports 1.5.
		attributes.Add("days", (DateTime.Now - SaveLoad.gameData.firstLogin).TotalDays); //cuántos días desde que lo abriste por primera vez
		attributes.Add("spent", SaveLoad.gameData.playerData.mMoneySpent);//cuánto gastaste en la app
		attributes.Add("first_day_steps",SaveLoad.gameData.playerData.mFirstDaySteps); //Cuántos steps hiciste el primer día
		attributes.Add("linked_to_facebook",SaveLoad.gameData.playerData.mLinkedToFacebook); //linkeaste al agente a facebook o no
		
		Mixpanel.SendEvent(eventName,attributes);

		// loadRewards runs after the session callback whether or not initSession reported an
		// error.
		Branch.initSession(delegate(Dictionary<string, object> parameters, string error) {
			if (error != null) {
				System.Console.WriteLine("Oh no, something went wrong: " + error);
			}
			else if (parameters.Count > 0) {
				foreach (string key in parameters.Keys) {
					Debug.Log("Branch: " + key);
				}
			}
			Branch.loadRewards(delegate(bool changed, string rewardError){
				int credits;
				
				credits = Branch.getCredits ();
				// Positive Branch credits are added as money, then redeemed so the same balance is
				// not granted again on the next launch.
				if(credits >0){
					SaveLoad.gameData.RewardMoney(credits,true);

					Branch.redeemRewards(credits);
				}
				
			});
		});
		
		StartCoroutine (WaitAndRemoveSplash ());
	}
	
	IEnumerator WaitAndRemoveSplash ()
	{
		// The splash stays up for two seconds after Start, regardless of how long loading takes.
		yield return new WaitForSeconds (2f);
		splashScreen.SetActive (false);
		float f = SaveLoad.gameData.GetTotalProgressVsAvg ();
	}
	
	void OnApplicationPause (bool pauseState)
	{
		// pauseState is false when the app returns to the foreground. Time-based state is
		// refreshed at that point.
		if (!pauseState) {
			LuckyItemFactory.Instance.CheckForLuckyItems ();
			// FindObjectsOfType returns only active Fish and Plant objects, so inactive ones are
			// not updated here.
			Fish[] _fishes = FindObjectsOfType (typeof(Fish)) as Fish[];
			foreach (Fish f in _fishes) {
				Debug.Log ("Update fishy");
				f.UpdateFishStateExternally ();
			}
			Tank.Instance.SetDirty ();
			Instance.GrowPlants ();
			float perProgress = SaveLoad.gameData.GetTotalProgressVsAvg ();
		}
	}
	
	public void LoadSelectedBackground()
	{
		// Looks the background mesh up by a fixed hierarchy path. Setting sharedMaterial changes
		// the texture for every renderer that uses that material.
		MeshRenderer bgRenderer = GameObject.Find ("ft_fish_tank_water_animation_prefab/ft_fish_tank_water_animation_fbx/ft_fish_tank_bg_mesh").GetComponent<MeshRenderer> ();
		if(DevicePhotoManager.Instance.LastSelectedPhoto!=null){
			bgRenderer.sharedMaterial.mainTexture = DevicePhotoManager.Instance.LastSelectedPhoto; 
		}else{
			bgRenderer.sharedMaterial.mainTexture = defaultTankBGTexture; 
		}
	}
	
	public void GrowPlants ()
	{
		Plant[] plants = FindObjectsOfType (typeof(Plant)) as Plant[];
		foreach (Plant p in plants) {
			p.Grow ();
		}
	}
	
	public void SaveGame ()
	{
		// Booleans are stored as 1 or 0, because PlayerPrefs has no bool type.
		PlayerPrefs.SetInt ("SettingsNotifyMoreThanYesterday", GameProgress.settingsNotifyMoreThanYesterday == true ? 1 : 0);
		PlayerPrefs.SetInt ("SettingsNotifyMoreThanAverage", GameProgress.settingsNotifyMoreThanAverage == true ? 1 : 0);
		PlayerPrefs.SetInt ("SettingsNotifyAsItHappens", GameProgress.settingsNotifyAsItHappens == true ? 1 : 0);
		PlayerPrefs.SetInt ("SettingsNotifyDailyDigest", GameProgress.settingsNotifyDailyDigest == true ? 1 : 0);
		PlayerPrefs.SetInt ("SettingsAllowPedometerData", GameProgress.settingsAllowPedometerData == true ? 1 : 0);
		PlayerPrefs.SetInt ("SettingsAllowLocationData", GameProgress.settingsAllowLocationData == true ? 1 : 0);
		PlayerPrefs.SetInt ("SettingsFriendsCanView", GameProgress.settingsFriendsCanView == true ? 1 : 0);
		PlayerPrefs.SetString("NotifLastMoreThanAverageNotificationDate",GameProgress.notifLastMoreThanAverageNotificationDate);
		PlayerPrefs.SetString("NotifLastMoreThanYesterdayNotificationDate",GameProgress.notifLastMoreThanYesterdayNotificationDate);
	}
	
	private void LoadSettings ()
	{
		// GetInt returns 0 for a missing key, so any setting that was never saved loads as false.
		int intSettingsNotifyMoreThanYesterday = PlayerPrefs.GetInt ("SettingsNotifyMoreThanYesterday");
		int intSettingsNotifyMoreThanAverage = PlayerPrefs.GetInt ("SettingsNotifyMoreThanAverage");
		int intSettingsNotifyAsItHappens = PlayerPrefs.GetInt ("SettingsNotifyAsItHappens");
		int intSettingsNotifyDailyDigest = PlayerPrefs.GetInt ("SettingsNotifyDailyDigest");
		int intSettingsAllowPedometerData = PlayerPrefs.GetInt ("SettingsAllowPedometerData");
		int intSettingsAllowLocationData = PlayerPrefs.GetInt ("SettingsAllowLocationData");
		int intSettingsFriendsCanView = PlayerPrefs.GetInt ("SettingsFriendsCanView");
		
		// Only an exact 1 maps to true. Any other stored value reads as false.
		GameProgress.settingsNotifyMoreThanYesterday = intSettingsNotifyMoreThanYesterday == 1 ? true : false;
		GameProgress.settingsNotifyMoreThanAverage = intSettingsNotifyMoreThanAverage == 1 ? true : false;
		GameProgress.settingsNotifyAsItHappens = intSettingsNotifyAsItHappens == 1 ? true : false;
		GameProgress.settingsNotifyDailyDigest = intSettingsNotifyDailyDigest == 1 ? true : false;
		GameProgress.settingsAllowPedometerData = intSettingsAllowPedometerData == 1 ? true : false;
		GameProgress.settingsAllowLocationData = intSettingsAllowLocationData == 1 ? true : false;
		GameProgress.settingsFriendsCanView = intSettingsFriendsCanView == 1 ? true : false;
		// GetString returns an empty string for a missing key, so a date that was never saved
		// loads empty.
		GameProgress.notifLastMoreThanAverageNotificationDate = PlayerPrefs.GetString("NotifLastMoreThanAverageNotificationDate");
		GameProgress.notifLastMoreThanYesterdayNotificationDate = PlayerPrefs.GetString("NotifLastMoreThanYesterdayNotificationDate");
	}
}
