/*
 * Reads step counts from Google Fit on Android by calling methods on the Unity player activity,
 * which replies through TrackingPluginListener events subscribed in the constructor. Today's total
 * is the sum of an hourly query, made once or repeatedly by the polling coroutine. A history query
 * asks for hourly data for recent days. The hourly handler flattens the reply into
 * activitiesTransform and requests daily totals reaching back a year. The daily handler adds those
 * and reports the list. Off Android, native calls are skipped and login reports failure.
 */
using UnityEngine;
using System;
using System.Collections;
using BestHTTP.JSON;
using System.Collections.Generic;

public class GoogleFitApiController : BaseDataController
{
	public delegate void ActivityFetchCallback(List<object> activities = null);

	AndroidJavaObject GoogleFitPlugin;

	//to track when the last time we queried the server for activities was.
	static string LAST_ACTIVITY_QUERY_KEY = "LastActivityQuery";

	//because it takes so damn long to upload all this stuff, we'll only get the last 10 days
	static int NUM_DAYS_OF_HOURLY_DATA = 10;
	//We need this one because the historical data one only counts entires since you can 2 weeks of data and request historically
	static int NUM_DAYS_FOR_ALLTIME_DATA = 365;
	/// <summary>
	/// Shared by both history handlers; cleared only in QueryHistoricalData and passed to the
	/// history event without being copied.
	/// </summary>
	List<object> activitiesTransform = new List<object>();

	public override TrackingTypeEnum TrackingCapabilities
	{
		get
		{
			return (TrackingTypeEnum.step | TrackingTypeEnum.calorie | TrackingTypeEnum.sleep);
		}
	}

	public GoogleFitApiController()
	{
		InitializeNativePluginListeners();
	}

	public override void InitializeNativePluginListeners()
	{
		// Each call adds another subscription, so it runs once per instance from the constructor.
		TrackingPluginListener.instance.NativeLoginComplete += OnLoginComplete;
		TrackingPluginListener.instance.NativeStepsTodayCallback += DoneFetchingTodayDataFromGoogle;
		TrackingPluginListener.instance.NativeDailyStepHistoryCallback += DoneFetchingDailyDataFromGoogle;
		TrackingPluginListener.instance.NativeHourlyStepHistoryCallback += DoneFetchingHourlyDataFromGoogle;
	}

	#region Class functions
	private AndroidJavaObject GetPluginClass()
	{
		// Fetched once and cached; all plugin methods are called on the current Unity activity.
		if (GoogleFitPlugin == null)
		{
			Debug.Log("Grabbing pointer to the thing");
			AndroidJavaClass jclass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			GoogleFitPlugin = jclass.GetStatic<AndroidJavaObject>("currentActivity");
		}
		return GoogleFitPlugin;
	}

	//This is the code to get the singleton and login
	// Call from Native style plugins
	public override void Login()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			MainThreadProcessQueue.QueueOnMainThread(delegate ()
			{
				// Passes the listener's object name for the reply, which arrives through
				// NativeLoginComplete.
				GetPluginClass().Call("RequestGoogleFit", new object[] { "TrackingPluginListener" });
			});
		}
		else
		{
			TrackerFailureArgs args = new TrackerFailureArgs(0, "Not Android");
			OnLoginFailed(args);
		}
	}

	//Call from QuaviFen to query for data in the tracker
	//Only need to do this for today's stuff.
	public override void QueryForUserData()
	{
	}

	public override void QueryForTrackingData(TrackingTypeEnum type)
	{
		Debug.Log("Querying tracking data");
		// Covers the start of today to now; the reply is summed by
		// DoneFetchingTodayDataFromGoogle.
		string endTime = System.DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
		string startTime = GetBeginningOfDay(0);

		RequestHourlyActivityData(startTime, endTime, "StepsTodayCallback");
	}

	public override void QueryForHistoricalTrackingData(TrackingTypeEnum type, int numDays)
	{
		QueryHistoricalData(type, numDays);
	}

	public override void StartPollingForTrackingData(TrackingTypeEnum type, int updateTime)
	{
		MainThreadProcessQueue.QueueOnMainThread(delegate ()
		{
			StopPolling();
			KeepPolling = true;
			TrackingType = type;
			PollingRoutine = MainThreadProcessQueue.Current.StartCoroutine(PollForActivityData(updateTime));
		});
	}

	public override void StopPolling()
	{
		KeepPolling = false;
		IsPolling = false;
		if (PollingRoutine != null) MainThreadProcessQueue.Current.StopCoroutine(PollingRoutine);
	}

	public override bool IsLoggedIn()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			// Asks the plugin on every call, so the answer reflects the current connection.
			bool logged_in = GetPluginClass().Call<bool>("isGoogleFitConnected");
			return logged_in;
		}
		return false;
	}

	public override Sprite GetIcon()
	{
		return Resources.Load<Sprite>("FitIcon");
	}

	//This needs to return the very most recent time we made an activities query.
	//Default is 24 hours before the current time (now).
	private string GetTimeOfLastActivityQuery()
	{
		string startTime = System.DateTime.UtcNow.AddDays(-1).ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
		if (PlayerPrefs.HasKey(LAST_ACTIVITY_QUERY_KEY))
		{
			startTime = PlayerPrefs.GetString(LAST_ACTIVITY_QUERY_KEY);
		}
		return startTime;
	}
	#endregion
	#region DataRequests

	private void RequestHourlyActivityData(string startTime = "", string endTime = "", string callback = "")
	{
		if (Application.platform != RuntimePlatform.Android)
		{
			return;
		}
		// Argument order is start, end, listener object name, callback name.
		GetPluginClass().Call("QueryFitnessDataHourly", new object[] { startTime, endTime, "TrackingPluginListener", callback });
	}

	private void RequestDailyActivityData(string startTime = "", string endTime = "", string callback = "")
	{
		if (Application.platform != RuntimePlatform.Android)
		{
			return;
		}
		GetPluginClass().Call("QueryFitnessDataDaily", new object[] { startTime, endTime, "TrackingPluginListener", callback });
	}

	private IEnumerator PollForActivityData(int pollingTime = 5)
	{
		while (KeepPolling)
		{
			IsPolling = true;
			DateTime now = System.DateTime.Now;
			string endTime = now.ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
			string startTime = GetBeginningOfDay(0);

			switch (TrackingType)
			{
				case TrackingTypeEnum.step:
					{
						// Same query as QueryForTrackingData, repeated every pollingTime seconds
						// until StopPolling.
						RequestHourlyActivityData(startTime, endTime, "StepsTodayCallback");
						break;
					}
				default:
					{
						break;
					}
			}
			yield return new WaitForSeconds(pollingTime);
			IsPolling = false;
		}
	}
	#endregion
	#region Callbacks

	public void LoginCallback(string result)
	{
		// The plugin reports success as the text "true"; anything else counts as failure.
		if (result == "true")
		{
			OnLoginComplete();
		}
		else
		{
			Debug.Log("login fail");
			TrackerFailureArgs args = new TrackerFailureArgs(0, "Login Failed");
			OnLoginFailed(args);
		}
	}

	public void DoneFetchingTodayDataFromGoogle(string stepString)
	{
		int steps = 0;
		// An empty or non-object reply has no intervals, so it counts 0.
		Dictionary<string, object> stepsData = Json.Decode(stepString) as Dictionary<string, object> ?? new Dictionary<string, object>();
		// The reply is keyed by interval, each holding a Steps count; e.g. 120 and 340 sum to 460.
		foreach (string timeInterval in stepsData.Keys)
		{
			Dictionary<string, object> hourData = stepsData[timeInterval] as Dictionary<string, object>;
			if (hourData.ContainsKey("Steps"))
			{
				object stepResult = hourData["Steps"];
				steps += int.Parse(stepResult.ToString());
			}
		}
		// Kept in the base controller before the event is raised.
		lastTrackingValue = steps;
		OnDataFetchComplete(new TrackerEventArgs(steps, TrackingType));
	}

	public void DoneFetchingHourlyDataFromGoogle(string stepString)
	{
		Dictionary<string, object> stepsData = Json.Decode(stepString) as Dictionary<string, object>;
		if (stepsData != null)
		{
			BuildActivityRecordList(stepsData);
		}
		// Daily totals run from GetBeginningOfDay(-365) to GetEndOfDay(-11); the hourly request
		// started at GetBeginningOfDay(-10).
		string end = GetEndOfDay(-(NUM_DAYS_OF_HOURLY_DATA + 1));
		string start = GetBeginningOfDay(-NUM_DAYS_FOR_ALLTIME_DATA);
		RequestDailyActivityData(start, end, "DailyStepHistoryCallback");
	}

	public void DoneFetchingDailyDataFromGoogle(string stepString)
	{
		Dictionary<string, object> stepsData = Json.Decode(stepString) as Dictionary<string, object>;
		if (stepsData != null)
		{
			BuildActivityRecordList(stepsData);
		}
		// Reports everything collected so far, including records from the hourly handler.
		OnHistoryDataFetchComplete(new TrackerHistoryEventArgs(activitiesTransform, TrackingType));
	}

	private void QueryHistoricalData(TrackingTypeEnum type, int numDaysBack = 4)
	{
		// Cleared here so records from an earlier history query don't carry over.
		activitiesTransform.Clear();
		string end = GetEndOfDay(0);
		//go back some time in the hourly time - this seems to limit the crashing of the app
		string start = GetBeginningOfDay(-(NUM_DAYS_OF_HOURLY_DATA));

		HistoricalActivityData = new SortedDictionary<DateTime, int>();
		for (int i = numDaysBack; i > 0; i--)
		{
			DateTime update = DateTime.Now.AddDays(-i);
			// Seeds a midnight key at 0 for each past day, excluding today.
			HistoricalActivityData.Add(new DateTime(update.Year, update.Month, update.Day, 0, 0, 0, 0), 0);
		}
		// Only steps start a native request; other types only get the seeded days.
		switch (type)
		{
			case TrackingTypeEnum.step:
				{
					//go back some time in the hourly time - this seems to limit the crashing of the app
					RequestHourlyActivityData(start, end, "HourlyStepHistoryCallback");
					break;
				}
			default:
				{
					break;
				}
		}
	}

	public void BuildActivityRecordList(Dictionary<string, object> activities)
	{
		foreach (string timeInterval in activities.Keys)
		{
			Dictionary<string, object> activity = activities[timeInterval] as Dictionary<string, object>;
			if (activity != null)
			{
				// Entries without Steps are skipped; each kept one becomes a dateTime/value pair,
				// the same shape the Fitbit controller produces.
				string start = activity["Start"] as string;
				if (activity.ContainsKey("Steps"))
				{
					object stepResult = activity["Steps"];
					Dictionary<string, object> transformedActivity = new Dictionary<string, object>
					{
					{"dateTime", start},
					{"value", int.Parse(stepResult.ToString())}
					};
					activitiesTransform.Add(transformedActivity);
				}
			}
		}
	}
	#endregion
}
