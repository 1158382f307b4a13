/*
 * Defines the common surface of activity-tracker controllers: overridable login, query and polling
 * hooks that do nothing by default, and protected raisers that subclasses call to fire the public
 * completion and login events. Subclasses report what they can track through TrackingCapabilities,
 * which the capability checks mask against. Shared helpers build UTC day-boundary timestamps,
 * parse query strings and merge stored history with the latest reading for graphs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class BaseDataController
{
	public event EventHandler<TrackerEventArgs> DataFetchComplete;
	public event EventHandler<TrackerHistoryEventArgs> HistoryDataFetchComplete;
	public event EventHandler<TrackerHistoryEventArgs> AllTimeDataFetchComplete;
	public event EventHandler LoginComplete;
	public event EventHandler<TrackerFailureArgs> LoginFailed;
	public event EventHandler LoggedOut;
	public event EventHandler UserDataFetchComplete;

	public TrackingTypeEnum						TrackingType = TrackingTypeEnum.step;
	public int									PollingWaitTimeSeconds = 300;

	protected bool								IsPolling;
	/// <summary>
	/// Most recent reading; GetTrackingGraphData appends it under the current time.
	/// </summary>
	protected int 								lastTrackingValue;
	/// <summary>
	/// May stay null, in which case graph data holds only the latest reading.
	/// </summary>
	protected SortedDictionary<DateTime, int>	HistoricalActivityData;

	protected bool KeepPolling = true;
	protected Coroutine PollingRoutine;

	public virtual void InitializeNativePluginListeners() { }

	protected virtual void OnDataFetchComplete(TrackerEventArgs e)	{
		// Copying the delegate to a local stops a subscriber that leaves between the null check
		// and the call from causing a null invocation; the raisers below do the same.
		EventHandler<TrackerEventArgs> handler = DataFetchComplete;
		if (handler != null) {
			handler(this, e);
		}
	}

	/// <Summary>This method is for ManualDataController to manually add steps
	/// without worrying about controller polling steps
	/// thus we have a better way to avoid this issue without modifying the base controller. T-10587 </Summary>
	public virtual void AddManualSteps() { }

	protected virtual void OnHistoryDataFetchComplete(TrackerHistoryEventArgs e)	{
		EventHandler<TrackerHistoryEventArgs> handler = HistoryDataFetchComplete;
		if (handler != null) {
			handler(this, e);
		}
	}

	protected virtual void OnAllTimeDataFetchComplete(TrackerHistoryEventArgs e)	{
		EventHandler<TrackerHistoryEventArgs> handler = AllTimeDataFetchComplete;
		if (handler != null) {
			handler(this, e);
		}
	}

	protected virtual void OnLoginComplete() {
		EventHandler handler = LoginComplete;
		if (handler != null) {
			// Events without payload pass null instead of EventArgs.Empty, so handlers must not
			// dereference the args.
			handler(this, null);
		}
	}

	protected virtual void OnLoginFailed(TrackerFailureArgs e) {
		EventHandler<TrackerFailureArgs> handler = LoginFailed;
		if (handler != null) {
			handler(this, e);
		}
	}

	protected virtual void OnLoggedOut() {
		EventHandler handler = LoggedOut;
		if (handler != null) {
			handler(this, null);
		}
	}

	protected virtual void OnUserDataFetchComplete() {
		EventHandler handler = UserDataFetchComplete;
		if (handler != null) {
			handler(this, null);
		}
	}

	/// <summary>
	/// Subclasses override this with the combined TrackingTypeEnum flags they support.
	/// </summary>
	public virtual TrackingTypeEnum	TrackingCapabilities {
		get { return TrackingTypeEnum.none; }
	}

	/// <Summary>Date for beginning of day.
	/// Offset is days from today (negative for days ago)</Summary>
	protected string GetBeginningOfDay(int dayOffset = 0) {
		DateTime offsetTime = DateTime.Now.AddDays(dayOffset);
		// Rebuilding from year, month and day drops the time of day, giving local midnight; with
		// dayOffset -1 at UTC+2, the UTC string reads 22:00 on the day before yesterday.
		DateTime beginningOfDay = new DateTime(offsetTime.Year, offsetTime.Month, offsetTime.Day, 0, 0, 0, 0);
		return beginningOfDay.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
	}

	/// <Summary>Date for end of day.
	/// Offset is days from today (negative for days ago)</Summary>
	protected string GetEndOfDay(int dayOffset = 0) {
		DateTime offsetTime = DateTime.Now.AddDays(dayOffset);
		// The last whole second of the local day; milliseconds are zero, so the formatted fraction
		// is always .000.
		DateTime endOfDay = new DateTime(offsetTime.Year, offsetTime.Month, offsetTime.Day, 23, 59, 59);
		return endOfDay.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
	}

	/// <Summary>Get the number of hours elapsed for today</Summary>
	protected int GetNumHoursToday() {
		DateTime now = DateTime.Now;
		DateTime beginningOfDay = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0, 0);
		TimeSpan difference = now.Subtract(beginningOfDay);
		// Hours is the whole-hour component, so at 14:45 this returns 14.
		return difference.Hours;
	}

	public virtual void Login() { }
	public virtual void Logout() { }
	public virtual void QueryForUserData() { }
	public virtual void QueryForTrackingData(TrackingTypeEnum type) { }
	public virtual void QueryForHistoricalTrackingData(TrackingTypeEnum type, int numDays) { }
	public virtual void StartPollingForTrackingData(TrackingTypeEnum type, int updateTime) { }

	public virtual void StopPolling() {
		// Only the flags change; PollingRoutine is not stopped or cleared here.
		KeepPolling = false;
		IsPolling = false;
	}

	public virtual bool IsLoggedIn() { return false; }

	public virtual Sprite GetIcon() { return null; }

	/// <summary>
	/// Compares the whole flag value as an integer, not a single bit.
	/// </summary>
	public bool HasTrackingCapabilities() { return (int)TrackingCapabilities > 0; }

	public bool HasReadingCapabilities() { return (TrackingCapabilities & TrackingTypeEnum.reading) != 0; }
	public bool HasStepCapabilities() { return (TrackingCapabilities & TrackingTypeEnum.step) != 0; }
	public bool HasSleepCapabilities() { return (TrackingCapabilities & TrackingTypeEnum.sleep) != 0; }
	public bool HasCalorieCapabilities() { return (TrackingCapabilities & TrackingTypeEnum.calorie) != 0; }
	public bool HasPhotoCapabilities() { return (TrackingCapabilities & TrackingTypeEnum.photo) != 0; }

	public Dictionary<string, string> GetRequestParameters(string parametersString) {
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		char[] splitters = new char[]{'?', '&'};
		// Splitting on both ? and & with empty entries removed means ?a=1&&b=2 yields just the
		// pieces a=1 and b=2.
		string[] pairGroups = parametersString.Split(splitters, StringSplitOptions.RemoveEmptyEntries);

		char[] equalsplitter = new char[]{'='};
		for (int i = 0; i < pairGroups.Length; i++) {
			// Only the first two pieces are kept, so a=b=c maps a to b; a piece with no = becomes
			// a key with an empty value.
			string[] keyval = pairGroups[i].Split(equalsplitter, StringSplitOptions.None);
			if (keyval.Length >= 2) {
				// Dictionary.Add throws ArgumentException on a repeated key, so a query naming one
				// parameter twice fails the whole parse.
				parameters.Add(WWW.UnEscapeURL(keyval[0]), WWW.UnEscapeURL(keyval[1]));
			} else if (keyval.Length == 1) {
				parameters.Add(WWW.UnEscapeURL(keyval[0]), string.Empty);
			}
		}

		return parameters;
	}

	public Dictionary<DateTime, int> GetTrackingGraphData(TrackingTypeEnum type)
	{
		Dictionary<DateTime, int> graphData = new Dictionary<DateTime, int>();
		if(HistoricalActivityData != null)
		{
			Debug.Log("Found tracking info");
			// Copies the history so the appended live point leaves HistoricalActivityData
			// unchanged.
			graphData = new Dictionary<DateTime, int>(HistoricalActivityData);
		}
		graphData.Add(DateTime.Now, this.lastTrackingValue);
		return graphData;
	}

}
