/*
 * Signs the user in to the Fitbit web API with an OAuth 2.0 authorization-code flow, then reads
 * step counts over HTTP and raises the base controller's completion events. Login tries three
 * things in order: a stored token that hasn't expired, then a stored refresh token, and only then
 * opening the browser and waiting for the app to be reopened with a code. Every successful token
 * response ends in TokenSuccess, which saves the token, refresh token and expiry in PlayerPrefs.
 * Data requests all go through FitBitApiRequest with a bearer header. Error bodies go to
 * ErrorHandler, which stops polling, refreshes the token or fails the login.
 */
using UnityEngine;
using UnityEngine.UI;
using BestHTTP;
using BestHTTP.JSON;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class FitBitApiController : BaseDataController
{
	private string RequestTokenURL = "https://api.fitbit.com/oauth/request_token";
	private string RequestAccessTokenURL = "https://api.fitbit.com/oauth/access_token";
	private string BaseApiURL = "https://api.fitbit.com";
	private string AuthWebURL = "https://fitbit.com/oauth/authorize";
	private string OAuth2Url = "https://www.fitbit.com/oauth2/authorize";

	//consumer keys from FitBit App
	private string ClientID = "YOUR_FITBIT_CLIENT_ID";
	public string oauthConsumerKey = "YOUR_FITBIT_CONSUMER_KEY";
	public string oauthConsumerSecret = "YOUR_FITBIT_CONSUMER_SECRET";

	//FitBit Request Tokens
	public string oauthToken = string.Empty;
	public string oauthVerifier = string.Empty;
	public string oauthTokenSecret = string.Empty;
	public string accessToken = string.Empty;
	public string RefreshToken = string.Empty;

	private string oauthNonce = string.Empty;
	private string oauthTimeStamp = string.Empty;

	//general variables
	private string FitBitUserId = string.Empty;
	/// <summary>
	/// Set while the browser sign-in is open, so repeated StartAuthProcess calls don't reopen it or
	/// add the URL handler twice; cleared by TokenSuccess, FailLogin and Logout.
	/// </summary>
	private bool foundTehCodez = false;
	private bool WaitingForAuth = false;
	private bool OAuth2 = true;
	/// <summary>
	/// Only read by OnHourlyHistoricalActivityCallback as the first day of its closing daily-range
	/// request, so it just has to be set before that response is handled.
	/// </summary>
	private int numDaysHistory = 0;
	public Dictionary<string, object> AuthData = new Dictionary<string, object>();
	/// <summary>
	/// Collects dateTime/value records across chained historical requests; cleared when each query
	/// starts and passed whole to the history event.
	/// </summary>
	private List<object> HistoricalData = new List<object>();

	//fitbit api keys
	private string StepsKey = "activities-steps";

	//fitbit save token data
	static string ACCESS_TOKEN_PARAM = "FitBitAccessToken";
	static string ACCESS_TOKEN_SECRET_PARAM = "FitBitAccessTokenSecret";
	/// <summary>
	/// Same key as ACCESS_TOKEN_PARAM, so the constructor and GetTokenIfValid read the same stored
	/// access token.
	/// </summary>
	static string TOKEN_KEY = "FitBitAccessToken";
	static string REFRESH_TOKEN_KEY = "FitBitRefreshToken";
	/// <summary>
	/// Holds the expiry as a UTC time string written by TokenSuccess and parsed again by
	/// GetTokenIfValid.
	/// </summary>
	static string TOKEN_EXPIRE = "FitBitTokenExpiration";
	static int testSteps = 0;

	public override TrackingTypeEnum TrackingCapabilities
	{
		get
		{
			return (TrackingTypeEnum.step | TrackingTypeEnum.calorie | TrackingTypeEnum.sleep);
		}
	}

	//Check to see if we have a token already, so we don't have to get it later. If we have one, we are logged in.
	public FitBitApiController()
	{
		// Loads only when both entries exist, so a half-saved pair is ignored.
		if (PlayerPrefs.HasKey(ACCESS_TOKEN_PARAM) && PlayerPrefs.HasKey(ACCESS_TOKEN_SECRET_PARAM))
		{
			oauthToken = PlayerPrefs.GetString(ACCESS_TOKEN_PARAM);
			oauthTokenSecret = PlayerPrefs.GetString(ACCESS_TOKEN_SECRET_PARAM);
		}
	}

	//Call from QuaviFen to log in
	public override void Login()
	{
		StartAuthProcess();
	}

	//Call from QuaviFen to logout
	public override void Logout()
	{
		// Also ends a sign-in left open (its page closed), so the next Login opens it again.
		WaitingForAuth = false;
		MainThreadProcessQueue.OnOpenURL -= CheckForAuthCode;
		InvalidateToken();
	}

	//Call from Quavifen to query for data in the tracker
	public override void QueryForUserData()
	{
	}

	public override void QueryForTrackingData(TrackingTypeEnum type)
	{
		// Without an access token nothing is sent; the count comes back later through
		// OnRequestActivityCallback.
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
			// Stored after the request is sent, which is early enough because only the
			// asynchronous response handler reads it.
			numDaysHistory = numDays;
		}
	}

	public override void StartPollingForTrackingData(TrackingTypeEnum type, int updateTime)
	{
		// Coroutines are started on the main thread, so the setup is queued there; the loop runs
		// until StopPolling stops it.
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
		// The loop is stopped at once, but a request sent just before this may still report.
		KeepPolling = false;
		IsPolling = false;
		if (PollingRoutine != null) MainThreadProcessQueue.Current.StopCoroutine(PollingRoutine);
	}

	public override bool IsLoggedIn()
	{
		// Only the in-memory token counts; GetTokenIfValid and TokenSuccess set it and
		// InvalidateToken clears it.
		return accessToken != string.Empty;
	}

	public override Sprite GetIcon()
	{
		return Resources.Load<Sprite>("FitBitIcon");
	}

	private void FailLogin(int errorCode = 400, string errorMessage = "")
	{
		Debug.Log("Fail login");
		// Cleared first so a later Login can open the browser again; InvalidateToken also drops
		// the refresh token, so the next login starts from scratch.
		WaitingForAuth = false;
		InvalidateToken();
		TrackerFailureArgs args = new TrackerFailureArgs(errorCode, errorMessage);
		base.OnLoginFailed(args);
	}

	#region Authentication

	//Start the web flow to get access to the user's FitBit Data - load a webpage and navigate the user to it
	//OAuth 2.0
	public void StartAuthProcess()
	{
		Debug.Log("Start Auth");
		// Also copies the result into accessToken, so a valid stored token logs the user in
		// without any request.
		string token = GetTokenIfValid();
		if (token != string.Empty)
		{
			OnLoginComplete();
		}
		else if (TryRefreshToken())
		{
		}
		else if (WaitingForAuth == false)
		{
			WaitingForAuth = true;

			// The handler stays subscribed until a returned URL with a query string arrives.
			MainThreadProcessQueue.OnOpenURL += CheckForAuthCode;

			// Asks only for the activity scope; the code comes back through the app's opened-URL
			// event.
			string url = OAuth2Url;
			url += "?response_type=code";
			url += "&client_id=" + ClientID;
			url += "&scope=activity";
			Application.OpenURL(url);
		}
	}

	//If the token was found in PlayerPrefs and it's not expired, then it's valid and we can return the token.
	private string GetTokenIfValid()
	{
		string token = string.Empty;
		if (PlayerPrefs.HasKey(TOKEN_EXPIRE))
		{
			// The stored string ends in Z, so it is read as a UTC instant and converted to local
			// time, which keeps the comparison with DateTime.Now consistent.
			DateTime expireTime = Convert.ToDateTime(PlayerPrefs.GetString(TOKEN_EXPIRE));
			if (PlayerPrefs.HasKey(TOKEN_KEY) && expireTime > DateTime.Now)
			{
				token = PlayerPrefs.GetString(TOKEN_KEY);
			}
		}
		// Assigned even when empty, so an expired token also clears the in-memory login.
		accessToken = token;
		return token;
	}

	//Remove all the tokens - log the user out on our side.
	private void InvalidateToken()
	{
		// The expiry entry is left in place, but without the token entry GetTokenIfValid still
		// returns empty.
		accessToken = string.Empty;
		PlayerPrefs.DeleteKey(TOKEN_KEY);
		PlayerPrefs.DeleteKey(REFRESH_TOKEN_KEY);
	}

	//Check to see if we have a refresh token that we can use to generate a new token.
	//If we have one, just request a new token with it.
	private bool TryRefreshToken()
	{
		// True only means a refresh request was sent; its outcome arrives in
		// RefreshTokenRequestHandler.
		if (PlayerPrefs.HasKey(REFRESH_TOKEN_KEY))
		{
			RefreshToken = PlayerPrefs.GetString(REFRESH_TOKEN_KEY);
			RequestAuthTokenWithRefreshToken(RefreshToken);
			return true;
		}
		else
		{
			return false;
		}
	}

	private void CheckForAuthCode(string url)
	{
		Debug.Log(url);
		// URLs without "fitbit" are ignored and the handler stays subscribed.
		if (url.Contains("fitbit"))
		{
			// Everything after the first '?' is the query, e.g. "…?code=abc" gives "code=abc".
			string[] split = url.Split(new char[] { '?' });
			if (split.Length > 1)
			{
				Dictionary<string,string> parameters = GetRequestParameters(split[1]);
				// Unsubscribes on any query-bearing reply, whatever it holds.
				MainThreadProcessQueue.OnOpenURL -= CheckForAuthCode;
				//check to see if the request was cancelled or it failed
				if (parameters.ContainsKey("error"))
				{
					Debug.LogWarning("Authentication Error: " + parameters["error"]);
					FailLogin();
					return;
				}

				//check for the auth_verifier code (also known as the oauth token)
				if (parameters.ContainsKey("code"))
				{
					string code = parameters["code"];
					RequestAuthToken(code, url);
				}
				else
				{
					FailLogin();
				}
			}
		}
	}

	//Query the FitBit API using code gained from above to get the auth Token and User Id.
	private void RequestAuthToken(string code, string redirectUri)
	{
		string url = BaseApiURL + "/oauth2/token";

		HTTPRequest request = new HTTPRequest(new System.Uri(url), HTTPMethods.Post, TokenRequestHandler);
		string base64 = ClientID + ":" + oauthConsumerSecret;
		string authHeader = "Basic ";
		// Client ID and secret joined by a colon and Base64-encoded as ASCII, as HTTP Basic
		// authentication requires.
		authHeader += Convert.ToBase64String(new ASCIIEncoding().GetBytes(base64));

		request.SetHeader("Authorization", authHeader);
		request.AddField("code", code);
		request.AddField("client_id", ClientID);
		// Exchanges the one-time code for tokens; the response goes to TokenRequestHandler.
		request.AddField("grant_type", "authorization_code");

		request.Send();
	}

	//If we have a refresh token, we can just ask for a new access token instead of using the code
	private void RequestAuthTokenWithRefreshToken(string refreshToken)
	{
		string url = BaseApiURL + "/oauth2/token";

		HTTPRequest request = new HTTPRequest(new System.Uri(url), HTTPMethods.Post, RefreshTokenRequestHandler);
		string base64 = ClientID + ":" + oauthConsumerSecret;
		string authHeader = "Basic ";
		authHeader += Convert.ToBase64String(new ASCIIEncoding().GetBytes(base64));

		request.SetHeader("Authorization", authHeader);
		request.AddField("refresh_token", refreshToken);
		// Swaps the stored refresh token for a new access token; the response goes to
		// RefreshTokenRequestHandler.
		request.AddField("grant_type", "refresh_token");

		request.Send();
	}

	//Get the token from the returned data.
	private void TokenRequestHandler(HTTPRequest request, HTTPResponse response)
	{
		// No response: the request timed out or couldn't connect.
		if (response == null)
		{
			FailLogin(0, "No response");
			return;
		}
		// Failure is detected by the text "error" anywhere in the body.
		if (response.DataAsText.Contains("error"))
		{
			Debug.LogWarning(response.DataAsText);
			accessToken = string.Empty;
			// Only the access token is dropped, so a stored refresh token can still be tried
			// before giving up.
			PlayerPrefs.DeleteKey(TOKEN_KEY);
			if (TryRefreshToken())
			{
				//and we are waiting for that response
			}
			else
			{
				FailLogin();
			}
		}
		else
		{
			TokenSuccess(response);
		}
	}

	//Handling the refreshed token here
	private void RefreshTokenRequestHandler(HTTPRequest request, HTTPResponse response)
	{
		// No response: the login fails, but the refresh token is kept for the next one.
		if (response == null)
		{
			base.OnLoginFailed(new TrackerFailureArgs(0, "No response"));
			return;
		}
		if (response.DataAsText.Contains("error"))
		{
			Debug.LogWarning(response.DataAsText);
			// FailLogin deletes the refresh token, so a rejected refresh isn't tried again on the
			// next login.
			FailLogin();
		}
		else
		{
			TokenSuccess(response);
		}
	}

	//Extracting the token from the json dict.
	private void TokenSuccess(HTTPResponse response)
	{
		// Each field below is optional; missing ones leave the earlier value in place.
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
			FitBitUserId = AuthData["user_id"] as string;
		}

		if (AuthData.ContainsKey("expires_in"))
		{
			// Parsed through ToString so the number type chosen by the JSON decoder doesn't
			// matter; e.g. 28800 stores a UTC time eight hours ahead.
			int secondsValid = int.Parse(AuthData["expires_in"].ToString());
			PlayerPrefs.SetString(TOKEN_EXPIRE, DateTime.UtcNow.AddSeconds(secondsValid).ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
			Debug.Log("Got token that expires in " + secondsValid + " seconds");
		}

		// Ends the browser wait, so a later StartAuthProcess can open it again if needed.
		WaitingForAuth = false;
		base.OnLoginComplete();
	}

	#endregion
	#region Activity Request

	/// <summary>
	/// Picks the 15-minute chain in QueryHistoricalData; false sends a single daily-range request.
	/// </summary>
	private bool IntraDayApiAllowed = false;

	//All api requests should go through this point
	private void FitBitApiRequest(string url, OnRequestFinishedDelegate callback, HTTPMethods verb = HTTPMethods.Post)
	{
		HTTPRequest request = new HTTPRequest(new System.Uri(url), verb, callback);
		string authHeader = string.Empty;
		// Every data call authorizes with the current access token; all shown callers pass Get.
		authHeader = "Bearer " + accessToken;

		request.SetHeader("Authorization", authHeader);
		request.Send();
	}

	//looking at the errorinfo. If its an error with the request, we know we need to disable the polling.
	//This allows us to send information back to the console if there was a really bad error.
	private void ErrorHandler(string errorInfo)
	{
		Debug.LogWarning("FitBit Api Request Error: " + errorInfo);
		// The error body is expected to be a JSON object; errorType is read from its top level.
		Dictionary<string, object> dict = Json.Decode(errorInfo) as Dictionary<string, object>;
		object temp;
		dict.TryGetValue("errorType", out temp);

		string errorType = temp as string;

		// A "request" error means the request itself was bad, so polling stops rather than
		// repeating it. Any other error is treated as a token problem.
		if ((errorType != null) && errorType == "request")
		{
			StopPolling();
		}
		else if (TryRefreshToken())
		{
			//A token refresh is on the way
		}
		else
		{
			FailLogin();
		}
	}

	// request specific activity data
	//this one is not working, so leaving the 15 min period thing out of this controller.
	void RequestActivityDataForToday15Min(OnRequestFinishedDelegate callback)
	{
		// https://api.fitbit.com/1/user/-/activities/steps/date/today/1d/15min.json
		string url = BaseApiURL + "/1/user/-/activities/steps/date/today/1d/15min.json";
		FitBitApiRequest(url, callback, HTTPMethods.Get);
	}

	// https://api.fitbit.com/1/user/-/activities/steps/date/today/1d.json
	void RequestActivityDataForToday(OnRequestFinishedDelegate callback)
	{
		// One-day series for today; OnRequestActivityCallback sums it.
		string url = BaseApiURL + "/1/user/-/activities/steps/date/today/1d.json";
		FitBitApiRequest(url, callback, HTTPMethods.Get);
	}

	// https://api.fitbit.com/1/user/-/activities/steps/date/2016-12-09/1d.json
	//this is the main way to get historical data
	void RequestHistoricalActivityData(OnRequestFinishedDelegate callback, string startDate, string endDate)
	{
		// Both dates are yyyy-MM-dd and both ends are included in the series.
		string url = BaseApiURL + "/1/user/-/activities/steps/date/" + startDate + "/" + endDate + ".json";
		FitBitApiRequest(url, callback, HTTPMethods.Get);
	}

	//this one gets the 15 minute data for the specific day
	int DateIterator = 0;
	void RequestHourlyHistoricalActivityData(OnRequestFinishedDelegate callback)
	{
		// DateIterator counts days back: 0 is today, 1 yesterday, and so on.
		string date = DateTime.Now.AddDays(-DateIterator).ToString("yyyy-MM-dd");
		string url = BaseApiURL + "/1/user/-/activities/steps/date/" + date + "/1d/15min.json";
		FitBitApiRequest(url, callback, HTTPMethods.Get);
	}
	//https://api.fitbit.com/1/user/-/activities/steps/date/2016-02-01/2016-02-28.json
	void RequestAllHistoricalData(OnRequestFinishedDelegate callback)
	{
		//we'll start at a date that should be before they put a thing on their wrist...
		string startDate = DateTime.Now.AddYears(-2).ToString("yyyy-MM-dd");
		//we'll just end today
		string endDate = DateTime.Now.ToString("yyyy-MM-dd");
		// Two years back to today in one range request, answered in OnAllActivityCallback.
		string url = BaseApiURL + "/1/user/-/activities/steps/date/" + startDate + "/" + endDate + ".json";
		FitBitApiRequest(url, callback, HTTPMethods.Get);
	}

	//Callback for Request for activities for today.
	private void OnRequestActivityCallback(HTTPRequest request, HTTPResponse response)
	{
		if (response == null)
		{
			Debug.LogWarning("No response in Request Activity Callback");
			return;
		}
		if (response.DataAsText.Contains("error"))
		{
			Debug.LogWarning("Error in Request Activity Callback: " + response.DataAsText);
			ErrorHandler(response.DataAsText);
		}
		else
		{
			Debug.Log("Daily Response: " + response.DataAsText);
			Dictionary<string, object> dict = Json.Decode(response.DataAsText) as Dictionary<string, object>;
			if (dict != null && dict.ContainsKey(StepsKey))
			{
				// Each entry's value is summed; e.g. a single entry with "5000" gives 5000. Null
				// values are skipped.
				List<object> activities = dict[StepsKey] as List<object>;
				int steps = 0;
				if (activities != null)
				{
					foreach (Dictionary<string, object> result in activities)
					{
						if (result.ContainsKey("value") && result["value"] != null)
						{
							int thisSteps = Convert.ToInt32(result["value"]);
							steps += thisSteps;
						}
					}
				}
				// Reported even when the list was empty, in which case the count is 0.
				OnDataFetchComplete(new TrackerEventArgs(steps, TrackingType));
			}
		}
	}

	//iterating over each day, getting the hourly steps, and then calling the historical callback
	private void OnHourlyHistoricalActivityCallback(HTTPRequest request, HTTPResponse response)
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
		}
		else
		{
			// Rebuilt from DateIterator, which is only advanced after this response is stored, so
			// it matches the requested day.
			string date = DateTime.Now.AddDays(-DateIterator).ToString("yyyy-MM-dd");
			Dictionary<string, object> dict = Json.Decode(response.DataAsText) as Dictionary<string, object>;
			if (dict != null && dict.ContainsKey("activities-steps-intraday"))
			{
				Dictionary<string, object> activities = dict["activities-steps-intraday"] as Dictionary<string, object>;
				if (activities != null && activities.ContainsKey("dataset"))
				{
					List<object> dataset = activities["dataset"] as List<object>;
					foreach (Dictionary<string, object> step in dataset)
					{
						Dictionary<string, object> transformedStep = new Dictionary<string, object>();
						string time = step["time"] as string;
						// Joins the day with the interval's time of day to give a full timestamp
						// for each 15-minute value.
						transformedStep["dateTime"] = date + " " + time;
						transformedStep["value"] = Convert.ToInt32(step["value"]);
						HistoricalData.Add(transformedStep);
					}
					DateIterator++;
					// Eight intraday days are fetched (iterator 0 through 7) before switching to
					// daily totals.
					if (DateIterator < 8)
					{
						RequestHourlyHistoricalActivityData(OnHourlyHistoricalActivityCallback);
					}
					else
					{
						// Daily totals from numDaysHistory days back to 8 days back follow the
						// intraday days; e.g. 30 asks for days 30 through 8.
						RequestHistoricalActivityData(OnHistoricalActivityCallback, DateTime.Now.AddDays(-numDaysHistory).ToString("yyyy-MM-dd"), DateTime.Now.AddDays(-8).ToString("yyyy-MM-dd"));
					}
				}
			}
		}
	}

	//Response for requesting daily steps.
	private void OnHistoricalActivityCallback(HTTPRequest request, HTTPResponse response)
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
		}
		else
		{
			Dictionary<string, object> dict = Json.Decode(response.DataAsText) as Dictionary<string, object>;
			if (dict != null && dict.ContainsKey("activities-steps"))
			{
				// Daily entries are appended after any intraday records, and the whole list is
				// reported.
				HistoricalData.AddRange(dict["activities-steps"] as List<object>);
				if (HistoricalData != null)
				{
					base.OnHistoryDataFetchComplete(new TrackerHistoryEventArgs(HistoricalData, TrackingType));
				}
			}
		}
	}

	//Retrieving the all time steps
	private void OnAllActivityCallback(HTTPRequest request, HTTPResponse response)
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
		}
		else
		{
			Debug.Log(response.DataAsText);
			Dictionary<string, object> dict = Json.Decode(response.DataAsText) as Dictionary<string, object>;
			if (dict != null && dict.ContainsKey("activities-steps"))
			{
				List<object> activities = dict["activities-steps"] as List<object>;
				if (activities != null)
				{
					// Reported through the all-time event, not the history event, and
					// HistoricalData is untouched.
					OnAllTimeDataFetchComplete(new TrackerHistoryEventArgs(activities, TrackingType));
				}
			}
		}
	}


	// Adds the steps of each returned day to the matching day of the historical activity data.
	public void PhysicalActivityHistoryCallback(List<object> activities)
	{
		// Adds each result's steps to a seeded day in HistoricalActivityData; values must arrive
		// as strings.
		foreach (object result in activities)
		{
			Dictionary<string, object> transResult = result as Dictionary<string, object>;
			if (transResult != null && transResult.ContainsKey("value"))
			{
				string resultDateTime = transResult["dateTime"] as string;
				DateTime resultTime = Convert.ToDateTime(resultDateTime);
				DateTime keyDateTime = new DateTime(resultTime.Year, resultTime.Month, resultTime.Day, 0, 0, 0, 0);
				int steps = 0;
				foreach (DateTime key in HistoricalActivityData.Keys)
				{
					// Days are matched on the date; if none matches, a midnight key for the
					// result's date is used with 0 steps.
					if (key.Date == resultTime.Date)
					{
						keyDateTime = key;
						steps = Mathf.Max(0,HistoricalActivityData[keyDateTime]);
					}
				}
				int resultSteps = int.Parse(transResult["value"] as string);
				// e.g. a key already holding 300 and a result of "500" becomes 800.
				steps += resultSteps;
				// Counts the days back: today the 10th and a result on the 7th gives 3, so it is
				// stored.
				if ((DateTime.Now.Date - resultTime.Date).TotalDays <= 4)
				{
					HistoricalActivityData[keyDateTime] = steps;
				}
			}
		}
	}

	//te begining of all queries.. kinda shouldn't need to be here, but is.
	//This is where we decide what to poll for.
	private IEnumerator PollForActivityData(int pollingTime = 5)
	{
		while (KeepPolling)
		{
			IsPolling = true;
			// Only logged; the request below asks the server for "today" itself.
			string startTime = GetBeginningOfDay(0);
			Debug.Log("Fetching activities since: " + startTime);
			// Only steps send a request; other types just wait out the interval.
			switch (TrackingType)
			{
				case TrackingTypeEnum.step:
					{
						RequestActivityDataForToday(OnRequestActivityCallback);
						break;
					}
				default:
					{
						break;
					}
			}
			// pollingTime is in seconds; IsPolling stays true during the wait.
			yield return new WaitForSeconds(pollingTime);
			IsPolling = false;
		}
	}

	//Call from QueryForHistoricalTrackingData to setup and run historical queries
	private void QueryHistoricalData(TrackingTypeEnum type, int numDaysBack = 4)
	{
		Debug.Log("Fetch History");
		// Seeds one midnight key per past day at 0, excluding today; e.g. 4 gives the days 4, 3, 2
		// and 1 back.
		HistoricalActivityData = new SortedDictionary<DateTime, int>();
		for (int i = numDaysBack; i > 0; i--)
		{
			DateTime update = DateTime.Now.AddDays(-i);
			HistoricalActivityData.Add(new DateTime(update.Year, update.Month, update.Day, 0, 0, 0, 0), 0);
		}
		// -1 asks for all history; the seeding loop above adds nothing for it.
		if (numDaysBack == -1)
		{
			RequestAllHistoricalData(OnAllActivityCallback);
		}
		else
		{
			if (IntraDayApiAllowed)
			{
				DateIterator = 0;
				HistoricalData.Clear();
				RequestHourlyHistoricalActivityData(OnHourlyHistoricalActivityCallback);
			}
			else
			{
				HistoricalData.Clear();
				// One range from numDaysBack days ago up to and including today.
				RequestHistoricalActivityData(OnHistoricalActivityCallback, DateTime.Now.AddDays(-numDaysBack).ToString("yyyy-MM-dd"), DateTime.Now.ToString("yyyy-MM-dd"));
			}
		}
	}
	#endregion
}
