/*
 * Wraps the Facebook SDK for login, friend loading, app-request invites and reading incoming
 * requests, and reports results through its events. Every public entry point first records its
 * intent in _currentAction and, when no user is logged in, calls RequestLogin. After a successful
 * login, RequestLoginCallback reads that recorded action and calls the matching entry point again.
 * Graph responses are parsed as JSON. New friends and requests go into SocialFeaturesManager's
 * shared lists. Failures are shown through SuccessAndErrorManager.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using MiniJSON;
using Parse;
using SimpleJSON;

public class FacebookAPIController : MonoBehaviour {

    public delegate void FacebookLoginDelegate(bool success);
    public delegate void FriendsLoadedDelegate(bool success);
    public delegate void FriendsInvitedDelegate(int numFriends);
    public delegate void AppRequestDelegate();

    public event FacebookLoginDelegate FacebookLoginComplete;
    public event FriendsLoadedDelegate FacebookFriendsLoaded;
    public event FriendsInvitedDelegate FacebookFriendsInvited;
    public event AppRequestDelegate AppRequestLoaded;

    public int offset;
    /// <summary>
    /// Read permissions asked for when logging in; user_friends is what lets the /me/friends query
    /// in GetFacebookFriends return data.
    /// </summary>
    protected List<string> permissions =  new List<string>(){"public_profile", "user_friends"};
    /// <summary>
    /// Recipient filters passed to FB.AppRequest; only the non-user filter is used here, so invites
    /// go to friends who do not use the app.
    /// </summary>
    protected List<object> filterAppUsers = new List<object>(){"app_users"};
    protected List<object> filterNonAppUsers = new List<object>(){"app_non_users"};
    public string AppRequestMessage;
    public string AppRequestTitle;
    public int friendsAmount;

    private int _lastPageLimit;

    enum Action
    {
        Waiting,
        Login,
        LookFriends,
        AppRequestToNonUser,
        AppRequestForHookup,
        CheckForRequest
    }

    /// <summary>
    /// Holds the operation waiting on login. Most calls set it back to Waiting right after they
    /// issue their request, so it only lasts across the login round trip.
    /// </summary>
    private Action _currentAction;

    void Awake()
    {
        // Keeps this controller alive across scene loads, so its event subscribers and pending
        // state survive.
        DontDestroyOnLoad(gameObject);
        _currentAction = Action.Waiting;
        if(!FB.IsInitialized)
        {
        		Debug.Log("facebook not initialized");
            FB.Init(InitCallback);
        }else
        {
        		Debug.Log("facebook is initialized");
            FB.ActivateApp();
        }
        // Created here so AppRequestToFriendsHookup can read Count even before AddRequestToBeSend
        // has supplied any recipients.
        _tempTo = new List<string>();
    }
    void InitCallback()
    {
        if(FB.IsInitialized)
        {
        	Debug.Log("facebook success intialized");
            FB.ActivateApp();
        }else
        {
            Debug.Log("Failed to Initialize the Facebook SDK, trying again");
           SuccessAndErrorManager.Instance.ShowErrorMessage(SuccessAndErrorManager.ErrorType.CantStartFacebookService);
        }
    }

    public void LinkFacebookToParse()
    {
        // Needs a logged-in user: it reads the current access token without checking for null.
        DataManager.Instance.LinkFacebookToUser(AccessToken.CurrentAccessToken.UserId, AccessToken.CurrentAccessToken.TokenString, AccessToken.CurrentAccessToken.ExpirationTime);
    }

    public void RequestLogin()
    {
        Debug.Log("login request");
        if(FB.IsInitialized)
        {
            // Overwrites only Waiting, so a pending action such as LookFriends survives the login
            // and is resumed in RequestLoginCallback.
            if(_currentAction == Action.Waiting)
            {
                _currentAction = Action.Login;
            }

            if(!FB.IsLoggedIn)
            {
                FB.LogInWithReadPermissions(permissions, RequestLoginCallback);
            }else
            {
                // When already logged in, no login callback runs; only the one-time account link
                // happens, and it is skipped while the facebook_linked key exists.
                if (!PlayerPrefs.HasKey("facebook_linked"))
                {
                    LinkFacebookToParse();
                }
            }
        }else
        {
            StartCoroutine(WaitFB());
        }
    }

    /// <summary>
    /// Polls once per frame until the SDK finishes initializing, then retries the login, so early
    /// calls are not lost.
    /// </summary>
    IEnumerator WaitFB()
    {
        while(!FB.IsInitialized)
        {
            yield return null;
        }
        RequestLogin();
    }

    void RequestLoginCallback(ILoginResult result)
    {
        Debug.Log("result login " + (string.IsNullOrEmpty(result.Error) ? (result.Cancelled ? "cancelled" : "ok") : result.Error));

        // Checks FB.IsLoggedIn rather than the result itself, so a cancelled or failed dialog
        // takes the failure branch.
        if(FB.IsLoggedIn)
        {
            if (!PlayerPrefs.HasKey("facebook_linked"))
            {
                LinkFacebookToParse();
            }
            Debug.Log("the login process was comlpeted");
            // Stores the Facebook id only once; an id already saved is never replaced.
            if (string.IsNullOrEmpty(SaveLoad.socialData.facebookID))
            {
                SaveLoad.socialData.facebookID = AccessToken.CurrentAccessToken.UserId;
            }
            if (_currentAction == Action.Login)
            {
                if (FacebookLoginComplete != null)
                {
                    FacebookLoginComplete(true);
                }
            }else if (_currentAction == Action.AppRequestToNonUser)
            {
                AppRequestToNonUsers();
            }else if (_currentAction == Action.LookFriends)
            {
                // A resumed friends lookup always restarts at offset 0 with a page size of 25, not
                // the caller's original arguments.
                GetFacebookFriends(25);
            }else if (_currentAction == Action.AppRequestForHookup)
            {
                AppRequestToFriendsHookup();
            }else if (_currentAction == Action.CheckForRequest)
            {
                CheckForRequests();
            }
        }
        else
        {
            if (!string.IsNullOrEmpty(result.Error))
            {
                Debug.Log("error " + result.Error);
                SuccessAndErrorManager.Instance.ShowErrorMessage(SuccessAndErrorManager.ErrorType.CantLoginToFacebook);
            }
            // Lets friend-list listeners stop waiting when the login they needed failed.
            if (_currentAction == Action.LookFriends && FacebookFriendsLoaded != null)
            {
                FacebookFriendsLoaded(false);
            }
            // Clears the pending action so the next RequestLogin can record a fresh one.
            _currentAction = Action.Waiting;
        }
    }

    public void AppRequestToNonUsers()
    {
        // Recorded before the login check so that, if a login is needed, RequestLoginCallback
        // sends the invite afterwards.
        _currentAction = Action.AppRequestToNonUser;
        if(FB.IsLoggedIn)
        {
            // The message is sent both as the dialog message and as the request data string; a
            // null message is sent as an empty string.
            FB.AppRequest(AppRequestMessage != null? AppRequestMessage : string.Empty, null, filterNonAppUsers, null, null, string.Empty, AppRequestMessage != null? AppRequestMessage : string.Empty, HandleSendRequest);
            Debug.Log("request sended");
            _currentAction = Action.Waiting;
        }else
        {
            RequestLogin();
        }
    }

    private List<string> _tempTo;

    /// <summary>
    /// Stores the caller's list object itself, not a copy, so the Clear in HandleSendRequest also
    /// empties the caller's list.
    /// </summary>
    public void AddRequestToBeSend(List<string> to)
    {
        _tempTo = to;
        // Sends at once only when nothing else is pending; otherwise the recipients wait in
        // _tempTo.
        if(_currentAction == Action.Waiting)
        {
            AppRequestToFriendsHookup();
        }
    }

    /// <summary>
    /// The "Hookup" data string sent here is the same value HandleAppRequestRecieve looks for when
    /// it reads incoming requests.
    /// </summary>
    public void AppRequestToFriendsHookup()
    {
        _currentAction = Action.AppRequestForHookup;
        if(FB.IsLoggedIn)
        {
            // With no recipients, no dialog opens and the state stays AppRequestForHookup.
            if(_tempTo.Count > 0)
            {
                FB.AppRequest("Let's hook up on FitQuarium!", _tempTo, null, null, null, "Hookup", "FitQuarium hook up", HandleSendRequest);
                Debug.Log("request sended");
            }
        }else
        {
            RequestLogin();
        }
    }

    /// <summary>
    /// Shared by both invite paths. The response's "to" array gives the number of people invited;
    /// for example, three recipients fire FacebookFriendsInvited(3).
    /// </summary>
    protected void HandleSendRequest(IResult result)
    {
        if(result != null)
        {
            if (!string.IsNullOrEmpty(result.Error))
            {
                Debug.Log("error " + result.Error);
                SuccessAndErrorManager.Instance.ShowErrorMessage(SuccessAndErrorManager.ErrorType.CantSendFriendRequestNotificationFacebook);
            }
            else if (result.Cancelled)
            {
                Debug.Log("canceled " + result.RawResult);
            }
            else if (!string.IsNullOrEmpty(result.RawResult))
            {
                Debug.Log("sucessfull " + result.RawResult);
                var dict = Json.Deserialize(result.RawResult) as Dictionary<string, object>;
                if (dict != null && dict.ContainsKey("to"))
                {
                    object to;
                    dict.TryGetValue("to", out to);
                    var to_list = to as List<object>;
                    if (to_list != null)
                    {
                        if (FacebookFriendsInvited != null)
                        {
                            FacebookFriendsInvited(to_list.Count);
                        }
                    }
                    Mixpanel.SendEvent("FacebookInviteSent", new Dictionary<string, object>(){{"numInvites", to_list.Count}});
                }
                // Only hookup requests are recorded as pending solicitations, and the recipients
                // come from _tempTo rather than from the response.
                if(_currentAction == Action.AppRequestForHookup)
                {
                    SocialFeaturesManager.Instance.AddPendingSolicitationsToParse(_tempTo);
                }
            }
            else
            {
                Debug.Log("empty response");
                SuccessAndErrorManager.Instance.ShowErrorMessage(SuccessAndErrorManager.ErrorType.CantSendFriendRequestNotificationFacebook);
            }
        }
        else
        {
            SuccessAndErrorManager.Instance.ShowErrorMessage(SuccessAndErrorManager.ErrorType.CantSendFriendRequestNotificationFacebook);
        }

        // Resets only after a hookup attempt, whatever its outcome, so the next AddRequestToBeSend
        // can send immediately.
        if(_currentAction == Action.AppRequestForHookup)
        {
            _tempTo.Clear();
            _currentAction = Action.Waiting;
        }

    }

    /// <summary>
    /// Loads every page of friends by calling itself again from the handler. _lastPageLimit
    /// remembers the page size so later pages use it too.
    /// </summary>
    public void GetFacebookFriends(int pageLimit = 25, int friendsOffset = 0)
    {
        _currentAction = Action.LookFriends;
        _lastPageLimit = pageLimit;
        if(FB.IsLoggedIn)
        {
            // Example: pageLimit 25 and offset 50 request
            // /me/friends?fields=name,id,picture&limit=25&offset=50.
            string query = "/me/friends?fields=name,id,picture&limit=" + pageLimit + "&offset="+ friendsOffset;
            FB.API(query, HttpMethod.GET, GetFacebookFriendsHandler);
            _currentAction = Action.Waiting;
        }else
        {
            RequestLogin();

        }
    }

    /// <summary>
    /// Merges friends into the shared list by id, so a repeated page adds no duplicates. An empty
    /// data page marks the end and fires FacebookFriendsLoaded(true).
    /// </summary>
    private void GetFacebookFriendsHandler(IResult result)
    {
        if (result != null)
        {
            JSONNode dict = JSON.Parse(result.RawResult);

            if (dict["error"] != null)
            {
                if (FacebookFriendsLoaded != null)
                {
                    FacebookFriendsLoaded(false);
                }
                return;
            }

            // A response without a data node fires no event at all.
            if (dict["data"] != null)
            {
                if (dict["data"].Count > 0)
                {
                    for (int i = 0; i < dict["data"].Count; i++)
                    {
                        if(SocialFeaturesManager.Instance.friends.Find(x=> x.id.Equals(dict["data"][i]["id"].Value)) == null)
                        {
                            Friend friend = new Friend();
                            friend.id = dict["data"][i]["id"].Value;
                            friend.name = dict["data"][i]["name"].Value;
                            friend.picture = dict["data"][i]["picture"]["data"]["url"].Value;
                            friend.from = "Facebook";
                            SocialFeaturesManager.Instance.friends.Add(friend);
                        }
                    }

                    // Fetches the next page at the offset read from paging.next; the chain ends
                    // when a page returns no data.
                    if (dict["paging"] != null)
                    {
                        GetFacebookFriends(_lastPageLimit, GetOffsetFromURL(dict["paging"]["next"].Value));
                    }

                    // Keeps the summary's total_count when a response includes it.
                    if (dict["summary"] != null && friendsAmount != dict["summary"]["total_count"].AsInt)
                    {
                        friendsAmount = dict["summary"]["total_count"].AsInt;
                    }
                }
                else
                {
                    if (FacebookFriendsLoaded != null)
                    {
                        FacebookFriendsLoaded(true);
                    }
                }
            }
        }else
        {
            if (FacebookFriendsLoaded != null)
            {
                FacebookFriendsLoaded(false);
            }
        }
    }

    /// <summary>
    /// Splits the URL on '&amp;' and parses the value after '=' in the first part containing
    /// "offset". Example: "...&amp;limit=25&amp;offset=50" gives 50. Returns 0 when no part
    /// matches.
    /// </summary>
    private int GetOffsetFromURL(string url)
    {
        int offset = 0;
        var tag = url.Split('&');
        for(int i = 0; offset == 0 && i < tag.Length; i++)
        {
            if(tag[i].Contains("offset"))
            {
                offset = int.Parse(tag[i].Split('=')[1]);
            }
        }
        return offset;
    }

    /// <summary>
    /// Polls once per frame until the custom_object PlayerPrefs key exists, then calls ready(true).
    /// </summary>
    IEnumerator waitForCustomObjectCreated(System.Action<bool> ready)
    {
        while(!PlayerPrefs.HasKey("custom_object"))
        {
            yield return null;
        }
        ready(true);
    }

    public void CheckForRequests()
    {
        _currentAction = Action.CheckForRequest;
        if(FB.IsLoggedIn)
        {
            // Lists the user's pending app requests; the result goes to HandleAppRequestRecieve.
            string query = "/me/apprequests?access_token=" + AccessToken.CurrentAccessToken.TokenString;
            FB.API(query, HttpMethod.GET, HandleAppRequestRecieve);
            _currentAction = Action.Waiting;
        }else
        {
            RequestLogin();
        }
    }

    /// <summary>
    /// Looks only at requests whose application id matches FB.AppId. It keeps one Hookup request
    /// per sender and deletes the rest (repeats from the same sender and any other kind), then
    /// fires AppRequestLoaded.
    /// </summary>
    protected void HandleAppRequestRecieve(IResult result)
    {
        if (result != null)
        {
            JSONNode dict = JSON.Parse(result.RawResult);

            if (dict["error"] != null || dict["data"] == null)
            {
                SuccessAndErrorManager.Instance.ShowErrorMessage(SuccessAndErrorManager.ErrorType.CantRetrieveNotificationFacebook);
                return;
            }

            if (dict["data"] != null)
            {
                for (int i = 0; i < dict["data"].Count; i++)
                {
                    if(dict["data"][i]["application"]["id"].Value.Equals(FB.AppId))
                    {
                        if(dict["data"][i]["data"].Value.Equals("Hookup") && SocialFeaturesManager.Instance.requests.Find(x => x.senderId == dict["data"][i]["from"]["id"].Value) == null)
                        {
                            Request request = new Request();
                            request.id = dict["data"][i]["id"].Value;
                            request.senderId = dict["data"][i]["from"]["id"].Value;
                            request.senderName = dict["data"][i]["from"]["name"].Value;
                            request.reciever = dict["data"][i]["application"].Value;
                            request.message = dict["data"][i]["message"].Value;
                            // The request's data string is parsed case-insensitively as a
                            // NotificationType; only "Hookup" gets here.
                            request.type = (SocialFeaturesManager.NotificationType)System.Enum.Parse(typeof(SocialFeaturesManager.NotificationType),dict["data"][i]["data"].Value, true);
                            SocialFeaturesManager.Instance.requests.Add(request);
                        }else
                        {
                            DeleteRequest(dict["data"][i]["id"].Value);
                        }

                    }
                }
                if(AppRequestLoaded != null)
                {
                    AppRequestLoaded();
                }
            }
        }else
        {
            SuccessAndErrorManager.Instance.ShowErrorMessage(SuccessAndErrorManager.ErrorType.CantRetrieveNotificationFacebook);
        }
    }

    public void DeleteRequest(string requestId)
    {
        if(FB.IsLoggedIn)
        {
            _currentAction = Action.CheckForRequest;
            // Deletes by using the request id itself as the Graph path.
            string query = requestId + "?access_token=" + AccessToken.CurrentAccessToken.TokenString;
            FB.API(query, HttpMethod.DELETE, HandleDeleteRequest);
            _currentAction = Action.Waiting;
        }
    }

    protected void HandleDeleteRequest(IResult result)
    {
        if (result != null)
        {
            if (!string.IsNullOrEmpty(result.Error))
            {
                SuccessAndErrorManager.Instance.ShowErrorMessage(SuccessAndErrorManager.ErrorType.CantDeleteTheRequest);
            }
            else if (!string.IsNullOrEmpty(result.RawResult))
            {
                Debug.Log("sucessfull " + result.RawResult);
            }
        }
    }
}
