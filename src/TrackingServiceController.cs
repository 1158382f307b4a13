/*
 * Connects the game to a step-tracking service chosen by name and feeds its step counts into saved
 * game data. Start restores the last service name from PlayerPrefs and calls InitDataController.
 * That method builds the controller through the registry, subscribes to its events and starts
 * login. A successful login saves the name, requests history, loads the FishTank scene if needed
 * and starts polling; a failed login clears the name and the controller. Daily totals and
 * per-interval history reach SaveLoad.gameData through the event handlers, when game data exists.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using Parse;

public class TrackingServiceController : SA_Singleton<TrackingServiceController>
{
    #region Private Variables
    public string TrackingServiceName;
    public string PlayerPrefsTrackingServiceKey = "TrackingService";
    public DateTime lastHistoricalUpdate = DateTime.MinValue;
    /// <summary>
    /// Interval in seconds, used both for the history query and for polling.
    /// </summary>
    private int PollingIntervalSeconds = 200;
    #endregion

    #region Static Variables

    private static TrackingServiceController instance = null;
    private static string SavedHistoricalAverageKey = "SAVED_HISTORICAL_AVERAGE";
    private static string LastHistoryFetchKey = "LAST_HISTORY_TIME";

    public static BaseDataController DataController = null;
    /// <summary>
    /// Starts as an empty lambda, so InitDataController can invoke it with no null check even when
    /// nothing has subscribed.
    /// </summary>
    public static System.Action OnDataTrackingServiceRegistered = () =>{};

    public static TrackingServiceController Instance
    {
        get
        {
            return instance;
        }
    }

    #endregion

    #region Public Methods

    public void AddManualSteps()
    {
        DataController.AddManualSteps();
    }

    #endregion

    #region Unity Methods

    private void Awake()
    {
        // Set in Awake so Instance is ready before any Start runs, including the
        // InitDataController call made from Start.
        instance = this;
    }

    void Start()
    {
        // Keeps this object and its handlers alive across the FishTank scene load triggered in
        // LoginComplete.
        DontDestroyOnLoad(this.gameObject);

        NetworkMonitor.Initialize();

        var otherPluginInstance = TrackingPluginListener.instance;

        if (PlayerPrefs.HasKey(PlayerPrefsTrackingServiceKey))
        {
            if(DataController == null)
            {
                TrackingServiceName = PlayerPrefs.GetString(PlayerPrefsTrackingServiceKey);
                // An empty stored name is deleted rather than used, so the next launch finds no
                // key.
                if (TrackingServiceName == String.Empty)
                {
                    PlayerPrefs.DeleteKey(PlayerPrefsTrackingServiceKey);
                }
                else
                {
                    DataTrackingArgs args = new DataTrackingArgs();
                    args.DataServiceName = TrackingServiceName;
                    InitDataController(this, args);
                }
            }

        }

        if (PlayerPrefs.HasKey(LastHistoryFetchKey))
        {
            // This reads back the string that OnHistoryDataUpdate wrote with ToString, both using
            // the current culture's format.
            lastHistoricalUpdate = DateTime.Parse(PlayerPrefs.GetString(LastHistoryFetchKey));
        }
    }

    void OnApplicationPause(bool pause)
    {
        // Fresh data is fetched only on resume and only if already logged in; no login is
        // attempted here.
        if (!pause)
        {
            if (DataController != null && DataController.IsLoggedIn())
            {
                DataController.QueryForTrackingData(DataController.TrackingType);
            }
        }
    }

    private void KillOldController()
    {
        DataController = null;
        // Removing the key stops Start from restoring this service on the next launch.
        PlayerPrefs.DeleteKey(PlayerPrefsTrackingServiceKey);
    }

    public void InitDataController(object sender, DataTrackingArgs args)
    {
        string newTrackingServiceName = args.DataServiceName;

        if (DataController != null)
        {
            KillOldController();
        }

        DataController = DataControllerRegistry.InitDataController(newTrackingServiceName);
        Debug.Log(newTrackingServiceName);
        if (DataController == null)
        {
            // A null controller aborts initialization before any handler is attached or login
            // starts.
            throw new NullReferenceException("DataControllerRegistry returned a null DataController!");
        }

        instance.TrackingServiceName = newTrackingServiceName;

        DataController.DataFetchComplete += OnDataUpdate;
        DataController.HistoryDataFetchComplete += OnHistoryDataUpdate;
        DataController.LoginComplete += LoginComplete;
        DataController.LoginFailed += OnLoginFailed;

        // Raised after the handlers are attached but before Login, so listeners already see the
        // new DataController.
        OnDataTrackingServiceRegistered();

        DataController.Login();
    }

    private void LoginComplete(System.Object obj, EventArgs args)
    {
        // The name is stored only after a successful login, so Start resumes only a service that
        // has logged in before.
        PlayerPrefs.SetString(PlayerPrefsTrackingServiceKey, TrackingServiceName);
        DataController.QueryForHistoricalTrackingData(DataController.TrackingType, PollingIntervalSeconds);

        Debug.Log("Loading FishTank from scene: " + Application.loadedLevelName);
        if (Application.loadedLevelName != "FishTank"){

        Application.LoadLevel("FishTank");
        }
        StartPolling();
        Mixpanel.SendEvent("TrackerSuccess", new Dictionary<string, object>{ {"tracker", TrackingServiceName } });
    }

    private void OnLoginFailed(System.Object obj, EventArgs args)
    {
        Mixpanel.SendEvent("TrackerFailed", new Dictionary<string, object>{ { "tracker", TrackingServiceName } });
        TrackingServiceName = String.Empty;
        KillOldController();
    }

    private void OnDataUpdate(System.Object sender, TrackerEventArgs e)
    {
        Debug.Log("Fetched " + e.TotalStepsForToday + " steps");

        if (SaveLoad.gameData != null)
        {
            // Today's total is keyed by DateTime.Now.Date, which is midnight local time. It is
            // dropped when no game data is loaded.
            SaveLoad.gameData.UpdateDailyStepsData(DateTime.Now.Date, e.TotalStepsForToday);
        }
    }

    private void OnHistoryDataUpdate(System.Object sender, TrackerHistoryEventArgs trackerHistoryEventArgs)
    {
        Debug.Log("History");

        lastHistoricalUpdate = DateTime.Now;
        PlayerPrefs.SetString(LastHistoryFetchKey, lastHistoricalUpdate.ToString());

        Dictionary<DateTime, int> stepsByInterval = new Dictionary<DateTime, int>();

        foreach (object dictionaryObject in trackerHistoryEventArgs.TrackedData)
        {
            // Entries that are not dictionaries, or that lack a "value" key, are skipped. Repeated
            // timestamps keep the last steps value.
            Dictionary<string, object> dictionary = dictionaryObject as Dictionary<string, object>;
            if (dictionary != null && dictionary.ContainsKey("value"))
            {
                var dateTimeString = dictionary["dateTime"] as string;
                DateTime localTime = GetLocalDateTimeFromString(dateTimeString);
                int steps = System.Convert.ToInt32(dictionary["value"]);

                stepsByInterval[localTime] = steps;
            }
        }

        if (SaveLoad.gameData != null)
        {
            SaveLoad.gameData.UpdateHistorcalData(stepsByInterval);
        }
    }

    private DateTime GetLocalDateTimeFromString(string dateTimeString)
    {
        string healthAppDateTimeFormat = "yyyy-MM-dd'T'HH:mm:ss.fff'Z'";
        // By default the string is parsed and converted to local time. The two service names below
        // replace this result.
        DateTime localTimeFromString = DateTime.Parse(dateTimeString).ToLocalTime();

        if (TrackingServiceName == "Health App")
        {
            // The trailing Z is matched as a literal, so the clock time is kept as written and not
            // converted to local time.
            localTimeFromString = DateTime.ParseExact(dateTimeString, healthAppDateTimeFormat, null);
        }
        else if (TrackingServiceName == "FitBit")
        {
            // This service's strings are parsed without a ToLocalTime conversion.
            localTimeFromString = DateTime.Parse(dateTimeString);
        }
        return localTimeFromString;
    }
    #endregion

    #region Public Methods

    /// <summary>
    /// If not logged in, it starts a login instead; LoginComplete then calls StartPolling again.
    /// </summary>
    public void StartPolling()
    {
        if (DataController != null)
        {
            if (DataController.IsLoggedIn())
            {
                DataController.StartPollingForTrackingData(DataController.TrackingType, instance.PollingIntervalSeconds);
            }
            else
            {
                DataController.Login();
            }
        }
    }

    /// <summary>
    /// Requires a data controller to have been initialized; when DataController is null this throws
    /// NullReferenceException.
    /// </summary>
    public static Dictionary<DateTime, int> GetTrackingGraphData()
    {
        return DataController.GetTrackingGraphData(DataController.TrackingType);
    }

    #endregion

    #region Private Methods

    public void SetHistoricalData()
    {

    }


    #endregion

}
