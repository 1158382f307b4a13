/*
 * Runs an OAuth2 authorization-code sign-in for a fitness-band service, keeps the access token,
 * refresh token and expiry in PlayerPrefs, and sends the bearer token with step-count queries.
 * Login first tries a stored unexpired token, then a stored refresh token, and only then opens the
 * browser sign-in page and waits for the app's custom-scheme callback through
 * MainThreadProcessQueue.OnOpenURL. Both kinds of token reply end in TokenSuccess, which saves the
 * tokens and raises the login-complete event. Today's steps are summed from the moves endpoint,
 * once or in a polling coroutine, and history is returned as lists of date/value maps. Any reply
 * whose text contains "error" leads to a refresh attempt or a failed login.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BestHTTP;
using System.Security.Cryptography;
using BestHTTP.JSON;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Implements the BaseDataController tracker contract. KeepPolling, IsPolling, TrackingType,
/// HistoricalActivityData and the On... events are not declared here and come from the base class.
/// </summary>
public class JawboneApiController : BaseDataController
{
	/// <summary>
	/// ACCESS_TOKEN_PARAM and TOKEN_KEY hold the same string, so they name one and the same
	/// PlayerPrefs entry.
	/// </summary>
	static string ACCESS_TOKEN_PARAM = "JawboneAccessToken";
	static string ACCESS_TOKEN_SECRET_PARAM = "JawboneAccessTokenSecret";
	static string TOKEN_KEY = "JawboneAccessToken";
	static string REFRESH_TOKEN_KEY = "JawboneRefreshToken";
	/// <summary>
	/// Holds the expiry instant as a UTC text stamp ending in Z. TokenSuccess writes it and
	/// GetTokenIfValid reads it.
	/// </summary>
	static string TOKEN_EXPIRE = "JawboneTokenExpiration";
		
	private string RequestTokenURL = "https://api.fitbit.com/oauth/request_token";
	private string RequestAccessTokenURL = "https://jawbone.com/auth/oauth2/token";
	private string BaseApiURL = "https://jawbone.com";
	private string AuthWebURL = "https://fitbit.com/oauth/authorize";

	private string OAuth2Url = "https://jawbone.com/auth/oauth2/auth";
	/// <summary>
	/// Sent in the sign-in URL. Together with oauthConsumerSecret it also goes into the Basic
	/// header and the form fields of both token requests.
	/// </summary>
	private string ClientID = "YOUR_JAWBONE_CLIENT_ID";
	
	/// <summary>
	/// Redirect URI for the sign-in. The OS reopens the app with this URL, and CheckForAuthCode
	/// picks it out with a substring test.
	/// </summary>
	private string CustomCallbackUrl = "fitquarium://jawbone";
	
	public string oauthConsumerKey = "YOUR_JAWBONE_CONSUMER_KEY";
	public string oauthConsumerSecret = "YOUR_JAWBONE_CLIENT_SECRET";
	
	public string oauthToken = string.Empty;
	public string oauthVerifier = string.Empty;
	public string oauthTokenSecret = string.Empty;
	/// <summary>
	/// An empty value means logged out, because IsLoggedIn tests only this field. GetTokenIfValid,
	/// TokenSuccess, the token handlers and InvalidateToken are the methods that change it.
	/// </summary>
	public string accessToken = string.Empty;
	public string RefreshToken = string.Empty;

	private string oauthNonce = string.Empty;
	private string oauthTimeStamp = string.Empty;
	private string JawboneUserId = string.Empty;

	
	private bool foundTehCodez = false;
	/// <summary>
	/// Set while a browser sign-in is pending so a repeated Login does not open a second one.
	/// TokenSuccess, FailLogin and Logout clear it.
	/// </summary>
	private bool WaitingForAuth;

	/// <summary>
	/// Stored by QueryForHistoricalTrackingData and read by the intraday callback to choose where
	/// the per-day query starts.
	/// </summary>
	private int numDaysHistory;

	private static int testSteps = 0;
	/// <summary>
	/// Number of days back from today that the intraday pass is on, where 0 is today.
	/// </summary>
	private int DateIterator = 0;
	/// <summary>
	/// While false, QueryHistoricalData takes the per-day epoch branch instead of the intraday
	/// loop.
	/// </summary>
	private bool IntraDayApiAllowed = false;

	private bool OAuth2 = true;

	private string StepsKey = "activities-steps";
    /// <summary>
    /// The last decoded token reply, kept as a whole after TokenSuccess.
    /// </summary>
    public Dictionary<string, object> AuthData = new Dictionary<string, object>();
    /// <summary>
    /// Date/value maps that become the history event payload. The intraday and per-day callbacks
    /// share it, and it is cleared before each new pass.
    /// </summary>
    private List<object> HistoricalData = new List<object>();

    public JawboneApiController () : base ()
	{
		// Both keys must exist, so a half-stored pair leaves both fields empty.
		if(PlayerPrefs.HasKey (ACCESS_TOKEN_PARAM)
				&& PlayerPrefs.HasKey (ACCESS_TOKEN_SECRET_PARAM)) {
			oauthToken = PlayerPrefs.GetString (ACCESS_TOKEN_PARAM);
			oauthTokenSecret = PlayerPrefs.GetString (ACCESS_TOKEN_SECRET_PARAM);
		}
	}
	
	public override TrackingTypeEnum TrackingCapabilities
	{
		get
		{
			return TrackingTypeEnum.step | TrackingTypeEnum.calorie | TrackingTypeEnum.sleep;
		}
	}

    #region Interface Definitions

    public override void Login()
    {
        StartAuthProcess();
    }
	
	public override void Logout()
	{
		// Also ends a sign-in left open (its page closed), so the next Login opens it again.
		WaitingForAuth = false;
		MainThreadProcessQueue.OnOpenURL -= CheckForAuthCode;
		InvalidateToken();
	}
	
	public override void QueryForUserData()
	{
	}
	
	/// <summary>
	/// The type argument is not used. It always asks for today's steps, which arrive through
	/// OnRequestActivityCallback, and does nothing while logged out.
	/// </summary>
	public override void QueryForTrackingData(TrackingTypeEnum type)
	{
        if (IsLoggedIn())
        {
            RequestActivityDataForToday(OnRequestActivityCallback);
        }
    }

	public override void QueryForHistoricalTrackingData(TrackingTypeEnum type, int numDays)
	{
        Debug.Log("Querying historical data");
        if (IsLoggedIn())
        {
            QueryHistoricalData(type, numDays);
            // Assigned only after the query has been started.
            numDaysHistory = numDays;
        }
    }
	
	public override void StartPollingForTrackingData(TrackingTypeEnum type, int updateTime)
	{
        // The coroutine is started from the main-thread queue because Unity runs coroutines on the
        // main thread. updateTime is the wait in seconds between requests.
        MainThreadProcessQueue.QueueOnMainThread(() =>
        {
            StopPolling();
            KeepPolling = true;
            TrackingType = type;
            PollingRoutine = MainThreadProcessQueue.Current.StartCoroutine(PollForActivityData(updateTime));
        });
    }

    public override void StopPolling()
    {
        // The coroutine loop is stopped at once, even in its wait. A request already sent still
        // completes and raises its event.
        KeepPolling = false;
        IsPolling = false;
        if (PollingRoutine != null) MainThreadProcessQueue.Current.StopCoroutine(PollingRoutine);
    }


    public override bool IsLoggedIn()
    {
        // Reports only that a token is held in memory, not whether it has expired.
        return accessToken != string.Empty;
	}

    public override Sprite GetIcon()
    {
        return Resources.Load<Sprite>("JawboneIcon");
    }

    #endregion

    #region New Api code

    /// <summary>
    /// Resets the pending flag, wipes the access and refresh tokens, then raises the failure event.
    /// Callers here pass no arguments, so the code is 400 and the message empty.
    /// </summary>
    private void FailLogin(int errorCode = 400, string errorMessage = "")
    {
        Debug.Log("Fail login");
        WaitingForAuth = false;
        InvalidateToken();

        TrackerFailureArgs args = new TrackerFailureArgs(errorCode, errorMessage);
        OnLoginFailed(args);
    }

    public void StartAuthProcess ()
	{
        Debug.Log("Start Auth");

		// first check if we already have an Access Token,
		// and if it is still valid, if it is, return it.
		String token = GetTokenIfValid();
		// A stored unexpired token finishes the login at once, with no network call.
		if (token != string.Empty) {
            OnLoginComplete();
            return;
		}
		
		// True only means a refresh request was sent. Its result arrives later in
		// RefreshTokenRequestHandler, which raises completion or failure.
		if (TryRefreshToken())
        {
            return;
        }
		
		if (WaitingForAuth) {
			return;
		}
		
		// Set before subscribing and opening the browser so a second Login during the sign-in
		// returns early above.
		WaitingForAuth = true;
		
		// Watch for the callback in iOS.
        MainThreadProcessQueue.OnOpenURL += CheckForAuthCode;

        // The redirect URI is escaped because its colon and slashes would otherwise break the
        // query string.
        String ActionUrl = OAuth2Url;
        ActionUrl += "?response_type=code";
        ActionUrl += "&client_id=" + ClientID;
        ActionUrl += "&redirect_uri=" + Uri.EscapeDataString(CustomCallbackUrl);
        ActionUrl += "&scope=move_read%20activity";
        Application.OpenURL(ActionUrl);
    }
		
	/// <summary>
    /// This function checks the playerpreferences if token and expiration key exist, and if the 
    /// expiration date is later than now. it returns the token if these conditions were met.
	/// </summary>
	private string GetTokenIfValid ()
	{
		// The result stays empty when the expiry key or token key is missing or the expiry has
		// passed. Because accessToken is always overwritten, an expired token also logs out the
		// in-memory state.
		string result = string.Empty;
		if (PlayerPrefs.HasKey (TOKEN_EXPIRE)) {
			// The trailing Z makes the parse treat the stamp as UTC and convert it to local time,
			// matching the comparison with DateTime.Now. Text that cannot be parsed throws here.
			var expire = Convert.ToDateTime (PlayerPrefs.GetString (TOKEN_EXPIRE));
			if (PlayerPrefs.HasKey (TOKEN_KEY) && expire > System.DateTime.Now) {
				result = PlayerPrefs.GetString (TOKEN_KEY);
			}
		}
        accessToken = result;
		return result;
    }
	
	/// <summary>
    /// This function clears the player prefs for both the token key and the refresh token key
	/// </summary>
	private void InvalidateToken ()
	{
        // TOKEN_EXPIRE is left in place. With TOKEN_KEY gone, GetTokenIfValid still returns empty,
        // and with the refresh token gone the next Login goes to the browser.
        accessToken = string.Empty;

        PlayerPrefs.DeleteKey(TOKEN_KEY);
        PlayerPrefs.DeleteKey(REFRESH_TOKEN_KEY);
    }

    private bool TryRefreshToken()
    {
        if (PlayerPrefs.HasKey(REFRESH_TOKEN_KEY))
        {
            RefreshToken = PlayerPrefs.GetString(REFRESH_TOKEN_KEY);
            RequestAuthTokenWithRefreshToken(RefreshToken);
            return true;
        }
        return false;
    }

    /// <summary>
    /// After login through oauth2 is complete, this function seaches the url for the authorization code
    /// and uses it to request the access token that will be used for the rest calls. 
    /// </summary>
    /// <param name="url">The url contained in the App's openURL delegate</param>
    private void CheckForAuthCode(string url)
    {
        Debug.Log(url);
        // A callback without a query part leaves the handler subscribed, so a later callback is
        // still caught.
        if (url.Contains("jawbone"))
        {
            string[] urlParams = url.Split('?');

            //url callback contains a ? in it, meaning that there are params
            if (urlParams.Length > 1)
            {
                Dictionary<string, string> paramMap = GetRequestParameters(urlParams[1]);

                //Unsubscribe here
                MainThreadProcessQueue.OnOpenURL -= CheckForAuthCode;

                if (paramMap.ContainsKey("error"))
                {
                    Debug.LogWarning("Authentication Error: " + paramMap["error"]);
                    FailLogin();
                    return;
                }

                if (paramMap.ContainsKey("code"))
                {
                    string code = paramMap["code"];
                    // Exchanges the one-time code for tokens. The handler was detached above, so
                    // the code is used only once.
                    RequestAuthToken(code, url);
                }
                else
                {
                    FailLogin();
                }
            }
        }
    }

    private void RequestAuthToken(string code, string redirectUri)
    {
        // Generate request token
        string RequestUrl = BaseApiURL + "/auth/oauth2/token";
        // The reply goes to TokenRequestHandler.
        HTTPRequest token_request = new HTTPRequest(new Uri(RequestUrl), HTTPMethods.Post, TokenRequestHandler);
        
        string TokenBase = ClientID + ":" + oauthConsumerSecret;
        // HTTP Basic credentials as base64 of "id:secret". For example, an id of abc and a secret
        // of xyz give "Basic YWJjOnh5eg==".
        string TokenHeader = "Basic " + System.Convert.ToBase64String(new ASCIIEncoding().GetBytes(TokenBase));
        
        token_request.SetHeader("Authorization", TokenHeader);

        // Add field information to the token request
        token_request.AddField ("code", code);
        token_request.AddField("client_id", ClientID);
        token_request.AddField("client_secret", oauthConsumerSecret);
        token_request.AddField ("grant_type", "authorization_code");

        token_request.Send ();
	}

    private void RequestAuthTokenWithRefreshToken(string refreshToken)
    {
        string RequestUrl = BaseApiURL + "/auth/oauth2/token";
        // Same endpoint and credentials as the code exchange, but with the refresh_token grant.
        // The reply goes to RefreshTokenRequestHandler.
        HTTPRequest refresh_request = new HTTPRequest(new Uri(RequestUrl), HTTPMethods.Post, RefreshTokenRequestHandler);

        string TokenBase = ClientID + ":" + oauthConsumerSecret;
        string TokenHeader = "Basic " + System.Convert.ToBase64String(new ASCIIEncoding().GetBytes(TokenBase));

        refresh_request.SetHeader("Authorization", TokenHeader);
        refresh_request.AddField("refresh_token", refreshToken);
        refresh_request.AddField("client_id", ClientID);
        refresh_request.AddField("client_secret", oauthConsumerSecret);
        refresh_request.AddField("grant_type", "refresh_token");

        refresh_request.Send();
    }

    private void TokenRequestHandler(HTTPRequest request, HTTPResponse response)
    {
        // No response: the request timed out or couldn't connect.
        if (response == null)
        {
            FailLogin(0, "No response");
            return;
        }

        // Error detection is a substring test over the whole body, so any reply text containing
        // "error" counts as a failure.
        if (response.DataAsText.Contains("error"))
        {
            Debug.LogWarning(response.DataAsText);
            accessToken = string.Empty;
            PlayerPrefs.DeleteKey(TOKEN_KEY);
            // Drops the stored access token, then falls back to a refresh if a refresh token is
            // stored, otherwise fails the login.
            if (!TryRefreshToken())
            {
                FailLogin();
            }
            return;
        }

        TokenSuccess(response);
    }

    private void RefreshTokenRequestHandler(HTTPRequest request, HTTPResponse response)
    {
        // No response: the login fails, but the refresh token is kept for the next one.
        if (response == null)
        {
            OnLoginFailed(new TrackerFailureArgs(0, "No response"));
            return;
        }

        if (response.DataAsText.Contains("error"))
        {
            Debug.LogWarning(response.DataAsText);
            // FailLogin deletes the refresh token, so a failed refresh cannot repeat and the next
            // Login opens the browser sign-in.
            FailLogin();
            return;
        }

        TokenSuccess(response);
    }

    void TokenSuccess(HTTPResponse response)
    {
        // Each field below is optional. A reply without refresh_token keeps the earlier refresh
        // token.
        AuthData = Json.Decode(response.DataAsText) as Dictionary<string, object>;
        if (AuthData.ContainsKey("access_token"))
        {
            accessToken = AuthData["access_token"] as string;
            PlayerPrefs.SetString(TOKEN_KEY, accessToken);
        }

        if (AuthData.ContainsKey("refresh_token"))
        {
            RefreshToken = AuthData["refresh_token"] as string;
            PlayerPrefs.SetString(REFRESH_TOKEN_KEY, RefreshToken);
        }

        if (AuthData.ContainsKey("user_id"))
        {
            JawboneUserId = AuthData["user_id"] as string;
        }

        if (AuthData.ContainsKey("expires_in"))
        {
            // Parsing the ToString form accepts a whole number such as 3600 whether the decoder
            // returns it as a string or as a number.
            int expires = int.Parse(AuthData["expires_in"].ToString());

            // T and Z are copied literally by this format. At 12:00:00 UTC an expires_in of 3600
            // stores 13:00:00.000 followed by Z, which GetTokenIfValid later compares with local
            // time.
            PlayerPrefs.SetString(TOKEN_EXPIRE, DateTime.UtcNow.AddSeconds(expires).ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));

            Debug.Log("Got token that expires in " + expires + " seconds");

        }
        // Cleared and reported only after the tokens are stored, so listeners see IsLoggedIn as
        // true.
        WaitingForAuth = false;
        OnLoginComplete();
    }

    /// <summary>
    /// Every data call goes through here with the current access token as a Bearer header. The
    /// reply goes straight to the given callback.
    /// </summary>
    private void JawboneApiRequest(string url, OnRequestFinishedDelegate callback, HTTPMethods verb = HTTPMethods.Post)
    {
        HTTPRequest request = new HTTPRequest(new Uri(url),verb,callback);

        string authHeader = string.Empty;
        authHeader = "Bearer " + accessToken;

        request.SetHeader("Authorization", authHeader);

        request.Send();
    }

    /// <summary>
    /// A failed data request triggers a refresh when a refresh token exists. A successful refresh
    /// raises the login event again, but the failed request is not resent.
    /// </summary>
    void ErrorHandler(string errorInfo)
    {
        Debug.LogWarning("Jawbone Api Request Error: " + errorInfo);
        if (!TryRefreshToken())
        {
            FailLogin();
        }
    }

    int GetEpochTime(DateTime time)
    {
        // Seconds since the epoch. The subtraction ignores DateTime kind, so only UTC input gives
        // a true Unix time; a time one day after the epoch gives 86400.
        return (int)(time - new DateTime(1970, 1, 1)).TotalSeconds;
    }

    void RequestActivityDataForToday15Min(OnRequestFinishedDelegate callback)
    {
    }

    void RequestActivityDataForToday(OnRequestFinishedDelegate callback)
    {
        //convert to epoch time
        DateTime today = DateTime.UtcNow;


        // Midnight is built from UTC parts, so at 09:30 UTC start_time is 34200 seconds before
        // end_time.
        DateTime midnight = new DateTime(today.Year, today.Month, today.Day, 0, 0, 0, 0);

        string url = BaseApiURL + "/nudge/api/v.1.1/users/@me/moves?";
        url += "start_time=" + GetEpochTime(midnight).ToString();
        url += "&end_time=" + GetEpochTime(DateTime.UtcNow).ToString();


        JawboneApiRequest(url, callback, HTTPMethods.Get);
    }

    void RequestHistoricalActivityData(OnRequestFinishedDelegate callback, string startDate, string endDate)
    {
        Debug.Log("History call: " + startDate + ":" + endDate);

        // Start and end are inserted exactly as given. QueryHistoricalData passes epoch seconds,
        // while the intraday callback passes yyyy-MM-dd text.
        string url = BaseApiURL + "/nudge/api/v.1.1/users/@me/moves?";
        url += "start_time=" + startDate;
        url += "&end_time=" + endDate;

        JawboneApiRequest(url, callback, HTTPMethods.Get);
    }

    void RequestHourlyHistoricalActivityData(OnRequestFinishedDelegate callback)
    {
        // Uses the local date DateIterator days back. When DateIterator is 3, that is three days
        // before today.
        string theDate = DateTime.Now.AddDays(-DateIterator).ToString("yyyy-MM-dd");
        string url = BaseApiURL + "/1/user/-/activities/steps/date/" + theDate + "/1d/15min.json";

        JawboneApiRequest(url, callback, HTTPMethods.Get);
    }

    void RequestAllHistoricalData(OnRequestFinishedDelegate callback)
    {
        //Query the last two years
        string startDate = DateTime.Now.AddYears(-2).ToString("yyyy-MM-dd");
        // Covers the local dates from two years back up to today.
        string endDate = DateTime.Now.ToString("yyyy-MM-dd");

        string url = BaseApiURL + "/1/user/-/activities/steps/date/" + startDate + "/" + endDate + ".json";

        JawboneApiRequest(url, callback, HTTPMethods.Get);
    }

    void OnRequestActivityCallback(HTTPRequest request, HTTPResponse response)
    {
        //Process Today's steps retrieved from api
        if (response == null)
        {
            Debug.LogWarning("No response in Request Activity Callback");
            return;
        }
        if (response.DataAsText.Contains("error"))
        {
            Debug.LogWarning("Error in Request Activity Callback: " + response.DataAsText);
            ErrorHandler(response.DataAsText);
            return;
        }

        Debug.Log("Daily Response: " + response.DataAsText);

        Dictionary<string, object> resultMap = Json.Decode(response.DataAsText) as Dictionary<string, object>;
        if (resultMap != null && resultMap.ContainsKey("data"))
        {
            Dictionary<string, object> data = resultMap["data"] as Dictionary<string, object>;
            // A reply without items ends here with no event. An empty item list still raises the
            // event with 0 steps.
            if (!data.ContainsKey("items"))
            {
                //no steps
                return;
            }

            List<object> items = data["items"] as List<object>;
            int steps = 0;
            if (items != null)
            {
                foreach (Dictionary<string, object> entry in items)
                {
                    if (entry.ContainsKey("details"))
                    {
                        var details = entry["details"] as Dictionary<string, object>;
                        object stepsValue;
                        // A missing steps value leaves null, which Convert.ToInt32 turns into 0,
                        // so such an item adds nothing to the sum.
                        details.TryGetValue("steps", out stepsValue);
                        steps += Convert.ToInt32(stepsValue);
                    }
                }
            }

            OnDataFetchComplete(new TrackerEventArgs(steps, TrackingType));
        }
    }

    void OnHourlyHistoricalActivityCallback(HTTPRequest request, HTTPResponse response)
    {
        if (response == null)
        {
            Debug.LogWarning("No response in Hourly History Request");
            return;
        }
        if (response.DataAsText.Contains("error"))
        {
            Debug.LogWarning("Error is Hourly History Request: " + response.DataAsText);
            ErrorHandler(response.DataAsText);
            return;
        }

        // Recomputed from DateIterator so each sample can be stamped with the day this reply
        // belongs to.
        string theDate = DateTime.Now.AddDays(-DateIterator).ToString("yyyy-MM-dd");

        Dictionary<string, object> resultMap = Json.Decode(response.DataAsText) as Dictionary<string, object>;
        if (resultMap != null && resultMap.ContainsKey("activities-steps-intraday"))
        {
            Dictionary<string, object> innerMap = resultMap["activities-steps-intraday"] as Dictionary<string, object>;
            if (innerMap != null && innerMap.ContainsKey("dataset"))
            {
                List<object> steps = innerMap["dataset"] as List<object>;
                foreach (Dictionary<string, object> entry in steps)
                {
                    Dictionary<string, object> dimap = new Dictionary<string, object>();
                    string time = entry["time"] as string;
                    // Forms "yyyy-MM-dd" plus the sample's time text, with an int value, for the
                    // shared HistoricalData list.
                    dimap["dateTime"] = theDate + " " + time;
                    dimap["value"] = Convert.ToInt32(entry["value"]);
                    HistoricalData.Add(dimap);
                }

                DateIterator++;

                // The intraday pass covers today and the seven days before it, with DateIterator
                // running from 0 to 7. At 8 it requests the range from numDaysHistory days back to
                // eight days back in one per-day call.
                if (DateIterator < 8)
                {
                    //Continue processing the individual day's intraday data
                    RequestHourlyHistoricalActivityData(OnHourlyHistoricalActivityCallback);
                }
                else
                {
                    //Switch to day by day queries now
                    RequestHistoricalActivityData(OnHistoricalActivityCallback, DateTime.Now.AddDays(-numDaysHistory).ToString("yyyy-MM-dd"), DateTime.Now.AddDays(-8).ToString("yyyy-MM-dd"));
                }
            }
        }
    }

    void OnHistoricalActivityCallback(HTTPRequest request, HTTPResponse response)
    {
        if (response == null)
        {
            Debug.LogWarning("No response in Historical Request");
            return;
        }
        Debug.Log("History Response: " + response.DataAsText);
        if (response.DataAsText.Contains("error"))
        {
            Debug.LogWarning("Error in Historical Request: " + response.DataAsText);
            ErrorHandler(response.DataAsText);
            return;
        }

        // Each per-day reply replaces the whole list rather than adding to it.
        HistoricalData.Clear();

        Dictionary<string, object> resultMap = Json.Decode(response.DataAsText) as Dictionary<string, object>;
        if (resultMap != null && resultMap.ContainsKey("data"))
        {
            Dictionary<string, object> data = resultMap["data"] as Dictionary<string, object>;
            if (!data.ContainsKey("items"))
            {
                //no steps
                return;
            }

            List<object> items = data["items"] as List<object>;
            int steps = 0;
            if (items != null)
            {


                foreach (Dictionary<string, object> entry in items)
                {
                    object dateValue;
                    entry.TryGetValue("date", out dateValue);
                    // Item dates come as compact eight-digit year-month-day values and are parsed
                    // with the invariant culture.
                    DateTime newDate = DateTime.ParseExact(string.Format("{0}",dateValue), "yyyyMMdd", System.Globalization.DateTimeFormatInfo.InvariantInfo);
                    if (entry.ContainsKey("details"))
                    {
                        var details = entry["details"] as Dictionary<string, object>;
                        object stepsValue;
                        details.TryGetValue("steps", out stepsValue);
                        int theSteps = Convert.ToInt32(stepsValue);

                        Dictionary<string, object> newMap = new Dictionary<string, object>
                        {

                            {
                                "dateTime", newDate.ToString()
                            },
                            {
                                "value", theSteps
                            }
                        };

                        HistoricalData.Add(newMap);
                    }
                }
            }

            // Raised only when the reply has data with items.
            OnHistoryDataFetchComplete(new TrackerHistoryEventArgs(HistoricalData, TrackingType));
        }
    }

    void OnAllActivityCallback(HTTPRequest request, HTTPResponse response)
    {
        if (response == null)
        {
            Debug.LogWarning("No response in Activity Request");
            return;
        }
        if (response.DataAsText.Contains("error"))
        {
            Debug.LogWarning("Error in Activity Request: " + response.DataAsText);
            ErrorHandler(response.DataAsText);
            return;
        }

        Debug.Log(response.DataAsText);

        Dictionary<string, object> resultMap = Json.Decode(response.DataAsText) as Dictionary<string, object>;
        if (resultMap != null && resultMap.ContainsKey("activities-steps"))
        {
            List<object> activityItems = resultMap["activities-steps"] as List<object>;
            if (activityItems != null)
            {
                // The activities-steps list is passed on unchanged as the all-time payload.
                OnAllTimeDataFetchComplete(new TrackerHistoryEventArgs(activityItems, TrackingType));
            }
        }
    }

    /// <summary>
    /// Adds each entry's value to the HistoricalActivityData bucket for the same date, keeping
    /// that bucket's existing key. For example, 1200 for a day whose bucket holds 300
    /// stores 1500.
    /// </summary>
    public void PhysicalActivityHistoryCallback(List<object> activities)
    {
        foreach (object value in activities)
        {
            var currentEntry = value as Dictionary<string, object>;
            if (currentEntry != null && currentEntry.ContainsKey("value"))
            {
                string dateValue = currentEntry["dateTime"] as string;
                DateTime date = System.Convert.ToDateTime(dateValue);
                DateTime midnight = new DateTime(date.Year, date.Month, date.Day, 0, 0, 0, 0);


                int valuesTotal = 0;
                foreach (DateTime dayTime in HistoricalActivityData.Keys)
                {
                    if (dayTime.Date == date.Date)
                    {
                        midnight = dayTime;
                        // A negative stored total counts as 0 before the entry is added.
                        valuesTotal = Mathf.Max(0, HistoricalActivityData[midnight]);
                    }
                }
                // The value is read as a string and parsed.
                valuesTotal += int.Parse(currentEntry["value"] as string);


                int daysAgo = (int)(DateTime.Now.Date - date.Date).TotalDays;


                //only up to 4 days are valid in the x-j movemnet api, 0 + 4 days back
                if (daysAgo <= 4)
                {
                    HistoricalActivityData[midnight] = valuesTotal;
                }
            }
        }
    }

    IEnumerator PollForActivityData(int pollingTime = 5)
    {
        while (KeepPolling)
        {
            // IsPolling is true from the request until the wait ends. The reply may arrive after
            // that and is not waited for.
            IsPolling = true;
            String startTime = GetBeginningOfDay();
            Debug.Log("Fetching activities since: " + startTime);

            TrackingTypeEnum type = TrackingType;

            // Only the step type sends a request. Any other type only waits and loops again.
            switch (type)
            {
                case TrackingTypeEnum.step:
                {
                    RequestActivityDataForToday(OnRequestActivityCallback);
                    break;
                }
            }

            yield return new WaitForSeconds(pollingTime);
            IsPolling = false;
        }


    }

    void QueryHistoricalData(TrackingTypeEnum type, int numDaysBack = 4)
    {
        Debug.Log("Fetch History: " + DateTime.UtcNow.AddDays(-numDaysBack) + ":" + DateTime.UtcNow);

        // Replaced on each call, so a new query drops earlier totals. The loop adds zero totals at
        // local midnight for each of the numDaysBack days before today, not today; for 3 that is
        // 3, 2 and 1 days ago.
        HistoricalActivityData = new SortedDictionary<DateTime, int>();
        for (int i = numDaysBack; i > 0; i--)
        {
            DateTime day = DateTime.Now.AddDays(-i);
            HistoricalActivityData.Add(new DateTime(day.Year, day.Month, day.Day, 0, 0, 0, 0), 0);
        }

        // For -1 the loop above adds nothing, and all-time data is requested instead.
        if (numDaysBack == -1)
        {
            //Request all data
            RequestAllHistoricalData(OnAllActivityCallback);
        }
        else if (IntraDayApiAllowed)
        {
            // Restarts the intraday pass at today with an empty list.
            DateIterator = 0;
            HistoricalData.Clear();
            RequestHourlyHistoricalActivityData(OnHourlyHistoricalActivityCallback);

        }
        else
        {
            // Requests epoch seconds from numDaysBack days before now up to now, both in UTC.
            HistoricalData.Clear();
            //Plain old per day history, every one gets this
            RequestHistoricalActivityData(OnHistoricalActivityCallback, GetEpochTime(DateTime.UtcNow.AddDays(-numDaysBack)).ToString(), GetEpochTime(DateTime.UtcNow).ToString());
        }
    }
    #endregion
}
