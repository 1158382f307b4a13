/*
 * Connects the game to a Parse backend. It loads the store, dialog and algae tables into the
 * DataManager, signs the player up or logs them in, and links a Facebook login. It also uploads
 * and restores the binary save file and keeps per-player hookup-friend maps in SocialData rows.
 * Network calls return tasks whose ContinueWith callbacks may run off Unity's main thread, so work
 * that touches Unity objects, PlayerPrefs or popups is pushed onto the shared actions queue.
 * Update runs one queued action per frame, OnApplicationQuit drains what is left, and queued
 * actions run in the order they were added.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;
using Parse;
using SimpleJSON;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The public override methods are what other code calls; the private helpers and the public
/// callbacks below are reached from inside these flows.
/// </summary>
public class RemoteConnection : Connection
{
    /// <summary>
    /// Set once in Awake and read by SaveUserDataMainThread to build the save file path from a
    /// plain string.
    /// </summary>
    private string _presistentDataPath;
    /// <summary>
    /// Each of these three is rebuilt as a new JSONClass on every successful load and then handed
    /// to mDataManager, so each holds only the latest result.
    /// </summary>
    private JSONClass StoreData;
    private JSONClass DialogData;
    private JSONClass AlgaeData;
    /// <summary>
    /// Hand-off point from task continuations to the main thread. A concurrent queue lets
    /// continuations enqueue while Update dequeues, and items come out first in, first out.
    /// </summary>
    private System.Collections.Concurrent.ConcurrentQueue<Action> actions = new System.Collections.Concurrent.ConcurrentQueue<Action>();

    /// <summary>
    /// Overwritten by each of the three Load methods, so the continuations write into whichever
    /// DataManager was passed most recently.
    /// </summary>
    private DataManager mDataManager;

    /// <summary>
    /// Cached PublicUser row, reused between saves so that a new row is made only when the current
    /// user carries none and none was made before.
    /// </summary>
    private ParseObject publicUserObject;

    // Use this for initialization

    private void Awake()
    {
        // Read during Awake so the path is ready before any save is attempted.
        _presistentDataPath = Application.persistentDataPath;
    }


    private void OnApplicationPause()
    {
        // Each call only enqueues work when a user is logged in and game data exists, so the
        // upload itself starts on a later frame.
        SaveUserData();
        SaveUserData();
    }

    void OnApplicationQuit()
    {
        SaveUserData();
        // Runs every pending action at once instead of one per frame, so the save just enqueued by
        // SaveUserData and any earlier queued work execute before the application quits.
        Action queued;
        while (actions.TryDequeue(out queued)) queued();
        actions = null;
    }

    private void Update()
    {
        // Only one action is taken per frame, so a burst of N enqueued actions finishes over N
        // frames, in the order they were added.
        Action theMethod;
        if (actions.TryDequeue(out theMethod))
        {
            theMethod();
        }
    }

    /// <summary>
    /// Fetches every row of the "store" class and rebuilds StoreData as a results array with one
    /// object per row, then hands it to the DataManager and persists it with SaveStore. A failed
    /// query only logs and queues an error popup, and the previous StoreData stays in place.
    /// </summary>
    public override void LoadData(DataManager dataManager)
    {
        mDataManager = dataManager;
        var query = ParseObject.GetQuery("store");

        // Everything below runs inside the continuation, after the query finishes.
        query.FindAsync().ContinueWith(t =>
        {
            if (t.IsFaulted)
            {
                UnityEngine.Debug.Log("LoadData::CantLoadStoreData");
                actions.Enqueue(() => { SuccessAndErrorManager.Instance.ShowErrorMessage(SuccessAndErrorManager.ErrorType.CantLoadStoreData); });
            }
            else
            {
                StoreData = new JSONClass();
                List<ParseObject> results = t.Result.ToList();
                if (results != null)
                {
                    for (int i = 0; i < results.Count; i++)
                    {
                        // SimpleJSON creates results, index i and each key as they are assigned,
                        // so no array or object needs declaring first. Base fields use Get
                        // directly, with no default, unlike the GetValue calls.
                        StoreData["results"][i]["price"].AsInt = results[i].Get<int>("price");
                        StoreData["results"][i]["name"] = results[i].Get<string>("name");
                        StoreData["results"][i]["description"] = results[i].Get<string>("description");
                        StoreData["results"][i]["id_item"].AsInt = results[i].Get<int>("id_item");
                        StoreData["results"][i]["category"].AsInt = results[i].Get<int>("category");

                        // The category picks which extra fields are copied; categories not listed,
                        // such as 3 or 7, keep only the five base fields. Example: a category 5
                        // row with no amount key gets amount 1 from GetValue.
                        switch (StoreData["results"][i]["category"].AsInt)
                        {
                            case 4:
                                StoreData["results"][i]["amount"].AsInt = results[i].Get<int>("amount");
                                // start_time is optional and falls back to 0, while amount and
                                // distance_multiplier are read directly.
                                StoreData["results"][i]["start_time"].AsFloat = GetValue(results[i], "start_time", 0f);
                                StoreData["results"][i]["distance_multiplier"].AsFloat = results[i].Get<float>("distance_multiplier");
                                break;
                            case 0:
                                StoreData["results"][i]["normal_time"].AsFloat = results[i].Get<float>("normal_time");
                                StoreData["results"][i]["hungry_time"].AsFloat = results[i].Get<float>("hungry_time");
                                StoreData["results"][i]["sick_time"].AsFloat = results[i].Get<float>("sick_time");
                                StoreData["results"][i]["diet"].AsInt = results[i].Get<int>("diet");
                                StoreData["results"][i]["awakeMode"] = GetValue(results[i], "awakeMode", string.Empty);
                                break;
                            case 2:
                                // Category 2 stores the server's amount under the key reward as an
                                // int, while category 8 below stores the same server key as a
                                // float.
                                StoreData["results"][i]["reward"].AsInt = results[i].Get<int>("amount");
                                StoreData["results"][i]["effect_time"].AsFloat = results[i].Get<float>("effect_time");
                                break;
                            case 6:
                                StoreData["results"][i]["effect_time"].AsFloat = results[i].Get<float>("effect_time");
                                break;
                            case 8:
                                StoreData["results"][i]["reward"].AsFloat = results[i].Get<float>("amount");
                                break;
                            case 5:
                                // Only this category treats amount as optional, defaulting to 1.
                                StoreData["results"][i]["amount"].AsInt = GetValue(results[i], "amount", 1);
                                break;
                            case 1:
                                StoreData["results"][i]["normal_time"].AsFloat = results[i].Get<float>("normal_time");
                                StoreData["results"][i]["can_place_over"].AsBool = results[i].Get<bool>("can_place_over");
                                break;
                        }
                    }

                    // The handoff happens only inside the null check. An empty result set still
                    // replaces the store with a JSONClass that has no results key.
                    mDataManager.StoreData = StoreData;
                    mDataManager.SaveStore();
                    UnityEngine.Debug.Log("LoadStoreData::Load success");
                }
            }
        });
    }

    /// <summary>
    /// Same pattern as LoadData for the "Dialogs" class, but every field goes through GetValue. A
    /// row missing fields gets id_dialog -1, empty text and token, and num_times_to_show 0. A
    /// failure reuses the store-data error type.
    /// </summary>
    public override void LoadDialogData(DataManager dataManager)
    {
        mDataManager = dataManager;
        var query = ParseObject.GetQuery("Dialogs");

        query.FindAsync().ContinueWith(t =>
        {
            if (t.IsFaulted)
            {
                UnityEngine.Debug.Log("LoadDialogData::CantLoadStoreData");
                actions.Enqueue(() => { SuccessAndErrorManager.Instance.ShowErrorMessage(SuccessAndErrorManager.ErrorType.CantLoadStoreData); });
            }
            else
            {
                DialogData = new JSONClass();
                List<ParseObject> results = t.Result.ToList();
                if (results != null)
                {
                    for (int i = 0; i < results.Count; i++)
                    {
                        DialogData["results"][i]["id_dialog"].AsInt = GetValue(results[i], "id_dialog", -1);
                        DialogData["results"][i]["text_dialog"] = GetValue(results[i], "text_dialog", string.Empty);
                        DialogData["results"][i]["dialog_token"] = GetValue(results[i], "dialog_token", string.Empty);
                        DialogData["results"][i]["num_times_to_show"].AsInt = GetValue(results[i], "num_times_to_show", 0);
                    }
                }

                // Unlike LoadData, the handoff sits outside the null check, so it runs for every
                // query that did not fault.
                mDataManager.DialogData = DialogData;
                mDataManager.SaveDialogData();

                UnityEngine.Debug.Log("LoadDialogData::Load success");
            }
        });
    }

    /// <summary>
    /// Loads the "Algae" table into AlgaeData with phase, time_span and percentage per row, each
    /// read directly. A per-row trace is logged but no success line.
    /// </summary>
    public override void LoadAlgaeData(DataManager dataManager)
    {
        mDataManager = dataManager;
        var query = ParseObject.GetQuery("Algae");

        query.FindAsync().ContinueWith(t =>
        {
            if (t.IsFaulted)
            {
                UnityEngine.Debug.Log("LoadAlgaeData::CantLoadStoreData");
                actions.Enqueue(() => { SuccessAndErrorManager.Instance.ShowErrorMessage(SuccessAndErrorManager.ErrorType.CantLoadStoreData); });
            }
            else
            {
                AlgaeData = new JSONClass();
                List<ParseObject> results = t.Result.ToList();
                if (results != null)
                {
                    for (int i = 0; i < results.Count; i++)
                    {
                        AlgaeData["results"][i]["phase"].AsInt = results[i].Get<int>("phase");
                        AlgaeData["results"][i]["time_span"].AsInt = results[i].Get<int>("time_span");
                        AlgaeData["results"][i]["percentage"].AsFloat = results[i].Get<float>("percentage");

                        UnityEngine.Debug.Log("algae phase: " + results[i].Get<int>("phase") + " time spand: " + results[i].Get<int>("time_span") + " percentage: " + results[i].Get<float>("percentage"));
                    }
                }

                mDataManager.AlgaeData = AlgaeData;
                mDataManager.SaveAlgaeData();
            }
        });
    }

    /// <summary>
    /// Returns the typed value when the key exists and defaultValue otherwise. For example,
    /// GetValue(row, "amount", 1) gives 1 when the row has no amount key.
    /// </summary>
    public static T GetValue<T>(ParseObject parseObject, string key, T defaultValue)
    {
        if (parseObject.ContainsKey(key))
        {
            return parseObject.Get<T>(key);
        }
        else
        {
            return defaultValue;
        }
    }

    /// <summary>
    /// Logs in through ParseFacebookUtils with the given token. The outcome is only logged: no
    /// queued action or popup follows in either case.
    /// </summary>
    public override void SingupFacebookUser(string user_id, string access_token, DateTime expiration)
    {
        ParseFacebookUtils.LogInAsync(user_id, access_token, expiration).ContinueWith(result =>
        {
            if (result.IsFaulted || result.IsCanceled)
            {
                UnityEngine.Debug.Log("cant log the account with the parse account");
            }
            else
            {
                UnityEngine.Debug.Log("facebook account linked with parse account");
            }
        });
    }

    /// <summary>
    /// Links the Facebook login to the current Parse user. If the user is already linked, the
    /// network call is skipped and the already-linked prompt is queued. Otherwise LinkAsync runs.
    /// Both success and the AccountAlreadyLinked error store the Facebook id, mark the player
    /// linked and queue the PlayerPrefs write and both saves.
    /// </summary>
    public override void LinkFacebookToUser(string user_id, string access_token, DateTime expiration)
    {
        // Checked before any network call, so an already-linked user gets the prompt on the next
        // frame without contacting the server.
        if (ParseFacebookUtils.IsLinked(ParseUser.CurrentUser))
        {
            actions.Enqueue(() =>
           {
               ProcessFacebookAlreadyLinked();
           });
            return;
        }

        ParseFacebookUtils.LinkAsync(ParseUser.CurrentUser, user_id, access_token, expiration).ContinueWith(result =>
        {
            if (result.IsFaulted || result.IsCanceled)
            {
                UnityEngine.Debug.Log("facebook account cant be linked with parse account");
                // Only the first inner exception is examined, because the break at the end of the
                // body stops after one pass.
                foreach (Exception e in result.Exception.InnerExceptions)
                {
                    ParseException pe = (ParseException)e;

                    // The Facebook account belongs to another Parse user. The player is still
                    // recorded as linked, and the prompt offers to load that account's data using
                    // the facebookID stored just below.
                    if (pe.Code == ParseException.ErrorCode.AccountAlreadyLinked)
                    {
                        UnityEngine.Debug.Log("facebook account already linked with another account");

                        actions.Enqueue(() =>
                        {
                            ProcessFacebookLinkedToAnotherAccount();
                        });

                        // These two assignments run directly inside the continuation. Only the
                        // PlayerPrefs write and the saves go through the queue, in the order
                        // PlayerPrefs, game save, social save.
                        SaveLoad.socialData.facebookID = user_id;
                        SaveLoad.gameData.playerData.mLinkedToFacebook = true;

                        actions.Enqueue(() =>
                        {
                            PlayerPrefs.SetInt("facebook_linked", 0);
                        });

                        actions.Enqueue(() =>
                        {
                            SaveLoad.Save(false);
                        });

                        actions.Enqueue(() =>
                        {
                            SaveLoad.SaveSocialData();
                        });
                    }
                    else
                    {
                        // Any other link error shows the generic link failure popup and stores
                        // nothing.
                        actions.Enqueue(() =>
                        {
                            SuccessAndErrorManager.Instance.ShowErrorMessage(SuccessAndErrorManager.ErrorType.CantLinkFacebookAccountToParse);
                        });
                    }
                    break;
                }
            }
            else
            {
                UnityEngine.Debug.Log("facebook account linked with parse account");
                // Same bookkeeping as the already-linked branch, without the prompt.
                SaveLoad.socialData.facebookID = user_id;

                SaveLoad.gameData.playerData.mLinkedToFacebook = true;
                actions.Enqueue(() =>
                {
                    PlayerPrefs.SetInt("facebook_linked", 0);
                });

                actions.Enqueue(() =>
                {
                    SaveLoad.Save(false);
                });

                actions.Enqueue(() =>
                {
                    SaveLoad.SaveSocialData();
                });
            }
        });
    }

    /// <summary>
    /// Unlinks the login from the given user. On failure the first inner exception's message is
    /// logged and the link error popup is queued; on success only a log line is written.
    /// </summary>
    public void UnlinkFacebookToUser(ParseUser user)
    {
        ParseFacebookUtils.UnlinkAsync(user).ContinueWith(result =>
        {
            UnityEngine.Debug.Log("zasdfsadfas");
            if (result.IsFaulted || result.IsCanceled)
            {
                foreach (Exception e in result.Exception.InnerExceptions)
                {
                    ParseException pe = (ParseException)e;
                    UnityEngine.Debug.Log("sdfdsf" + e.Message);
                    break;
                }

                actions.Enqueue(() =>
                {
                    SuccessAndErrorManager.Instance.ShowErrorMessage(SuccessAndErrorManager.ErrorType.CantLinkFacebookAccountToParse);
                });
            }
            else
            {
                UnityEngine.Debug.Log("facebook account unlinked with parse account");
            }
        });
    }


    /// <summary>
    /// Marks the player linked and asks whether to load earlier data. A yes answer goes to the same
    /// callback used by the linked-to-another-account prompt. It is reached through the queue from
    /// LinkFacebookToUser.
    /// </summary>
    public void ProcessFacebookAlreadyLinked()
    {
        SaveLoad.gameData.playerData.mLinkedToFacebook = true;
        ConfirmationPopupMessage.Instance.Show("Your Facebook account is already in use. Do you want to load previous data?", ProcessFacebookLinkedToAnotherAccountCallback, true);
    }

    public void ProcessFacebookLinkedToAnotherAccount()
    {
        ConfirmationPopupMessage.Instance.Show("Your Facebook account used is already linked with another account. Do you want to link your account to this device?", ProcessFacebookLinkedToAnotherAccountCallback, true);
    }

    /// <summary>
    /// On confirmation, sets loadingUserData, looks up Parse users whose facebookId equals the
    /// stored id, and queues LoadUserData only when exactly one matches. A no answer does nothing.
    /// A faulted query clears loadingUserData and queues an error. Zero or several matches leave
    /// the flag set and go no further.
    /// </summary>
    public void ProcessFacebookLinkedToAnotherAccountCallback(bool result)
    {
        if (result)
        {
            DataManager.Instance.loadingUserData = true;

            UnityEngine.Debug.Log("facebook id load previous data " + SaveLoad.socialData.facebookID);
            // The facebookId column is the one SaveUserSocialData writes onto the user, so this
            // lookup finds users whose social data has been saved at least once.
            var query = ParseUser.Query.WhereEqualTo("facebookId", SaveLoad.socialData.facebookID);

            query.FindAsync().ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    DataManager.Instance.loadingUserData = false;
                    actions.Enqueue(() => { SuccessAndErrorManager.Instance.ShowErrorMessage(SuccessAndErrorManager.ErrorType.CantLoadUserData); });
                    return;
                }
                var users = t.Result.ToList();

                // The matched user is captured in the closure and loaded on a later frame through
                // the queue.
                if (users.Count == 1)
                {
                    UnityEngine.Debug.Log(users[0].ObjectId);

                    actions.Enqueue(() =>
                    {
                        LoadUserData(users[0]);
                    });
                }
            });
        }
    }

    /// <summary>
    /// Creates a Parse user with these credentials and then logs in. If the username is taken it
    /// goes straight to LoginParseUser, so the same call serves first-time and returning players.
    /// Other sign-up errors queue an error popup, and a cancelled sign-up does nothing.
    /// </summary>
    public override void SingupUserIntoParse(string user_id, string password)
    {
        var user = new ParseUser()
        {
            Username = user_id,
            Password = password
        };

        user.SignUpAsync().ContinueWith(result =>
        {
            if (result.IsFaulted || result.IsCanceled)
            {
                if (result.IsFaulted)
                {
                    foreach (Exception e in result.Exception.InnerExceptions)
                    {
                        ParseException pe = (ParseException)e;

                        // Only the first inner exception is checked, because of the break below.
                        if (pe.Code == ParseException.ErrorCode.UsernameTaken)
                        {
                            LoginParseUser(user_id, password);
                        }
                        else
                        {
                            actions.Enqueue(() =>
                            {
                                SuccessAndErrorManager.Instance.ShowErrorMessage(SuccessAndErrorManager.ErrorType.CantCreateParseAccount);
                            });
                        }
                        break;
                    }
                }
            }
            else
            {
                UnityEngine.Debug.Log("new user created");
                // A new account still needs an explicit login, so both branches end in
                // LoginParseUser.
                LoginParseUser(user_id, password);
            }
        });
    }

    /// <summary>
    /// Logs in with the credentials. Success queues setting the first_time PlayerPrefs value to 0;
    /// failure queues the login error popup.
    /// </summary>
    public override void LoginParseUser(string user_id, string password)
    {
        ParseUser.LogInAsync(user_id, password).ContinueWith(result =>
        {
            if (result.IsFaulted || result.IsCanceled)
            {
                UnityEngine.Debug.Log("cant login " + result.Exception);
                actions.Enqueue(() =>
                {
                    SuccessAndErrorManager.Instance.ShowErrorMessage(SuccessAndErrorManager.ErrorType.CantLoginToParse);
                });
            }
            else
            {
                UnityEngine.Debug.Log("parse login success");

                actions.Enqueue(() =>
                {
                    PlayerPrefs.SetInt("first_time", 0);
                });
            }
        });
    }

    /// <summary>
    /// Enqueues one action that uploads the save file and then the public stats. When no user is
    /// logged in or no game data exists, nothing happens.
    /// </summary>
    public override void SaveUserData()
    {
        if (ParseUser.CurrentUser != null && SaveLoad.gameData != null)
        {
            // Both helpers start on the main thread on a later frame, in this order, though their
            // uploads then run as independent tasks.
            actions.Enqueue(() =>
            {
                SaveUserDataMainThread();
                SavePublicUserData();
            });
        }
    }

    /// <summary>
    /// Finds or creates the PublicUser row and copies summary stats from the game data into it. It
    /// saves that row first and only afterwards points the user's publicUser field at it and saves
    /// the user.
    /// </summary>
    private void SavePublicUserData()
    {
        var user = ParseUser.CurrentUser;
        object tempObj;


        // TryGetValue leaves tempObj null when the user has no publicUser field.
        user.TryGetValue("publicUser", out tempObj);

        // A row already on the user wins over the cached one. The cache is used only when the user
        // has none, and a new row is made only when both are missing.
        if (tempObj != null)
        {
            publicUserObject = tempObj as ParseObject;
        }
        else if (publicUserObject == null)
        {
            publicUserObject = new ParseObject("PublicUser");
        }

        // These values are overwritten on every save, so the row always mirrors the latest local
        // totals.
        publicUserObject["steps"] = SaveLoad.gameData.totalSteps;
        publicUserObject["coins"] = SaveLoad.gameData.GetMoney();
        publicUserObject["stepAverage"] = SaveLoad.gameData.averageSteps;
        publicUserObject["beforeAverage"] = SaveLoad.gameData.beforeAvgSteps;
        publicUserObject["afterAverage"] = SaveLoad.gameData.afterAvgSteps;
        publicUserObject["tracker"] = TrackingServiceController.Instance.TrackingServiceName;

        // The continuation does not check t for failure, so the user is updated and saved after
        // both successful and failed row saves.
        publicUserObject.SaveAsync().ContinueWith(t => 
        {
            user["publicUser"] = publicUserObject;
            user.SaveAsync();
        });
    }

    /// <summary>
    /// Uploads the local save.bytes as a ParseFile named game_data.gb, then stores it in the user's
    /// gamedata field and saves the user. On success it records mLastTimeSync and queues a local
    /// save so the new timestamp reaches disk. When save.bytes does not exist, nothing is uploaded
    /// and savingUserData is not touched.
    /// </summary>
    private void SaveUserDataMainThread()
    {
        if (File.Exists(_presistentDataPath + "/save.bytes"))
        {
            var user = ParseUser.CurrentUser;

            var binaryData = File.ReadAllBytes(_presistentDataPath + "/save.bytes");

            // The whole file is read into memory and sent as one upload.
            ParseFile file = new ParseFile("game_data.gb", binaryData);

            // A cancelled upload shows no error popup, but every path after the upload starts
            // resets savingUserData.
            file.SaveAsync().ContinueWith(result =>
            {
                if (!result.IsCanceled && !result.IsFaulted)
                {

                    // The user is saved only after the file upload succeeds, so gamedata never
                    // refers to a file that failed to upload.
                    user["gamedata"] = file;

                    user.SaveAsync().ContinueWith(t =>
                    {
                        if (!t.IsCanceled && !t.IsFaulted)
                        {
                            UnityEngine.Debug.Log("user save");
                            // DateTime.Now gives local time, and the queued SaveLoad.Save writes
                            // it to disk on the main thread.
                            SaveLoad.gameData.playerData.mLastTimeSync = DateTime.Now;
                            actions.Enqueue(() =>
                            {
                                SaveLoad.Save(false);
                            });
                        }
                        else
                        {
                            UnityEngine.Debug.Log(t.ToString());

                            actions.Enqueue(() =>
                            {
                                SuccessAndErrorManager.Instance.ShowErrorMessage(SuccessAndErrorManager.ErrorType.CantSaveUserData);
                            });
                        }

                        // Cleared whether the user save succeeded or failed.
                        DataManager.Instance.savingUserData = false;
                    });
                }
                else
                {
                    if (result.IsFaulted)
                    {

                        actions.Enqueue(() =>
                        {
                            SuccessAndErrorManager.Instance.ShowErrorMessage(SuccessAndErrorManager.ErrorType.CantSaveUserData);
                        });
                    }

                    DataManager.Instance.savingUserData = false;
                }
            });
        }
    }

    /// <summary>
    /// Starts the download coroutine for the given user's save file and shows "Previous data
    /// loaded" when it reports success.
    /// </summary>
    public void LoadUserData(ParseUser user)
    {
        StartCoroutine(LoadFile(user,
        result =>
        {
            if (result)
            {
                MessagePopup.Instance.Show("Previous data loaded");
            }
        }));
    }

    /// <summary>
    /// Downloads the user's gamedata file with WWW and overwrites save.bytes with its bytes. It
    /// then queues clearing the game data, deleting all items and loading the save, which Update
    /// runs on three consecutive frames in that order.
    /// </summary>
    private IEnumerator LoadFile(ParseUser user, System.Action<bool> success)
    {
        var file = user.Get<ParseFile>("gamedata");

        // Yielding the WWW object suspends the coroutine until the download finishes.
        WWW fileRequest = new WWW(file.Url.AbsoluteUri);

        yield return fileRequest;

        if (fileRequest == null)
        {
            success.Invoke(false);
        }
        else
        {
            // The response body is written as-is; the bytes are not inspected before replacing the
            // local save.
            byte[] data = fileRequest.bytes;

            // File.Create truncates an existing file, so the download replaces save.bytes
            // completely rather than appending to it.
            if (File.Exists(Application.persistentDataPath + "/save.bytes"))
            {
                FileStream f = File.Create(Application.persistentDataPath + "/save.bytes");
                f.Write(data, 0, data.Length);
                f.Close();
            }
            else
            {
                FileStream f = File.Create(Application.persistentDataPath + "/save.bytes");
                f.Write(data, 0, data.Length);
                f.Close();
            }

            // Because SaveLoad.Load is queued last, it reads the freshly written file only after
            // the current game data and items have been cleared, each step on its own frame.
            actions.Enqueue(() =>
            {
                SaveLoad.gameData.CleanGameData();
            });

            actions.Enqueue(() =>
            {
                ItemFactory.Instance.DeleteAllItems();
            });

            actions.Enqueue(() =>
            {
                SaveLoad.Load();
            });

            // Invoked right after queuing, so the success popup appears before the three queued
            // steps have run.
            success.Invoke(true);
        }
    }

    /// <summary>
    /// Saves the SocialData row first, then copies visibility settings, step and money totals and
    /// the Facebook id onto the current user and saves it. The two saves are not awaited against
    /// each other. A failed user save queues an error with a fast restart.
    /// </summary>
    public override void SaveUserSocialData()
    {
        SaveHookupFriendData();

        if (ParseUser.CurrentUser != null)
        {
            // facebookId written here is the column that
            // ProcessFacebookLinkedToAnotherAccountCallback later queries.
            ParseUser.CurrentUser["tankVisibility"] = SaveLoad.socialData.mTankVisibility;
            ParseUser.CurrentUser["stepsVisibility"] = SaveLoad.socialData.mStepsVisibility;
            ParseUser.CurrentUser["totalSteps"] = SaveLoad.socialData.totalSteps;
            ParseUser.CurrentUser["totalMoney"] = SaveLoad.socialData.money;
            ParseUser.CurrentUser["facebookId"] = SaveLoad.socialData.facebookID;

            ParseUser.CurrentUser.SaveAsync().ContinueWith(result =>
            {
                if (result.IsFaulted || result.IsCanceled)
                {
                    UnityEngine.Debug.Log("error " + result.Exception.InnerException.Message);

                    actions.Enqueue(() =>
                    {
                        SuccessAndErrorManager.Instance.ShowErrorMessage(SuccessAndErrorManager.ErrorType.CantSaveUserData, mustRestart: Restart.FastRestart);
                    });
                }
            });
        }
    }

    /// <summary>
    /// Ensures a SocialData row exists for the stored Facebook id. Exactly one match is resaved as
    /// is, and no match creates a row with an empty hookupFriends map. With two or more matches
    /// nothing is written. The whole method is skipped while facebookID is null.
    /// </summary>
    public void SaveHookupFriendData()
    {
        UnityEngine.Debug.Log(SaveLoad.socialData.facebookID);

        if (SaveLoad.socialData.facebookID != null)
        {
            var query = ParseObject.GetQuery("SocialData").WhereEqualTo("facebookId", SaveLoad.socialData.facebookID);

            query.FindAsync().ContinueWith(result =>
            {

                if (!result.IsFaulted && !result.IsCanceled)
                {
                    var socialData = result.Result.ToList();

                    UnityEngine.Debug.Log("result.count " + socialData.Count);

                    // Resaving an unchanged row sends no field edits; only a missing row leads to
                    // new data.
                    if (socialData.Count == 1)
                    {
                        socialData[0].SaveAsync().ContinueWith(x =>
                        {
                            if (!x.IsFaulted && !x.IsCanceled)
                            {
                                UnityEngine.Debug.Log("new entry in social data created");
                            }
                            else
                            {
                                UnityEngine.Debug.Log("error " + (x.Exception != null ? x.Exception.InnerException.Message : "canceled"));

                                actions.Enqueue(() =>
                                {
                                    SuccessAndErrorManager.Instance.ShowErrorMessage(SuccessAndErrorManager.ErrorType.CantSaveUserData, mustRestart: Restart.FastRestart);
                                });
                            }
                        });

                    }
                    else if (socialData.Count == 0)
                    {
                        var newSocialData = new ParseObject("SocialData");

                        UnityEngine.Debug.Log("facebookID " + SaveLoad.socialData.facebookID);
                        newSocialData["facebookId"] = SaveLoad.socialData.facebookID;
                        // A new row starts with no friends, so later Get<Dictionary<string,
                        // object>>("hookupFriends") calls find an empty map rather than a missing
                        // key.
                        newSocialData["hookupFriends"] = new Dictionary<string, string>();

                        newSocialData.SaveAsync().ContinueWith(x =>
                        {
                            if (!x.IsFaulted && !x.IsCanceled)
                            {
                                UnityEngine.Debug.Log("new entry in social data created");
                            }
                            else
                            {
                                UnityEngine.Debug.Log("error " + (x.Exception != null ? x.Exception.InnerException.Message : "canceled"));

                                actions.Enqueue(() =>
                                {
                                    SuccessAndErrorManager.Instance.ShowErrorMessage(SuccessAndErrorManager.ErrorType.CantSaveUserData, mustRestart: Restart.FastRestart);
                                });
                            }

                        });
                    }
                }
                else if (result.IsFaulted || result.IsCanceled)
                {
                    UnityEngine.Debug.Log("error " + result.Exception.InnerException.Message);

                    actions.Enqueue(() =>
                    {
                        SuccessAndErrorManager.Instance.ShowErrorMessage(SuccessAndErrorManager.ErrorType.CantSaveUserData, mustRestart: Restart.FastRestart);
                    });
                }
            });
        }
    }

    /// <summary>
    /// Rebuilds the local hookupFriends list from the SocialData row, keeping only entries whose
    /// status is "accepted". It acts only when exactly one row matches. A failure queues a load
    /// error with a fast restart.
    /// </summary>
    public override void LoadHookupFriends()
    {
        if (SaveLoad.socialData.facebookID != null)
        {
            var query = ParseObject.GetQuery("SocialData").WhereEqualTo("facebookId", SaveLoad.socialData.facebookID);

            query.FindAsync().ContinueWith(result =>
            {
                if (!result.IsFaulted && !result.IsCanceled)
                {
                    var socialData = result.Result.ToList();
                    if (socialData.Count == 1)
                    {
                        // Values are converted with ToString, so each stored status is compared as
                        // text.
                        var dict = socialData[0].Get<Dictionary<string, object>>("hookupFriends").ToDictionary(k => k.Key, k => k.Value.ToString());
                        var count = 0;
                        foreach (KeyValuePair<string, string> pair in dict)
                        {
                            if (pair.Value.Equals("accepted"))
                            {
                                // Accepted ids fill slots from 0 upward in dictionary order. For
                                // example, {a: accepted, b: pending, c: accepted} writes a to slot
                                // 0 and c to slot 1. Slots after the last accepted id keep
                                // whatever they held.
                                SaveLoad.socialData.hookupFriends[count] = pair.Key;
                                count++;
                            }
                        }

                    }
                }
                else if (result.IsFaulted || result.IsCanceled)
                {
                    actions.Enqueue(() =>
                    {
                        SuccessAndErrorManager.Instance.ShowErrorMessage(SuccessAndErrorManager.ErrorType.CantLoadUserData, mustRestart: Restart.FastRestart);
                    });

                    UnityEngine.Debug.Log("error " + result.Exception.InnerException.Message);
                }
            });
        }
    }

    /// <summary>
    /// Removes each id from the current user's map and, for each id, removes the current user from
    /// that friend's map. It then saves the current row and reloads the local list. The friend
    /// updates and the current user's save each run as separate tasks with no ordering between
    /// them. The current user's row is taken as socialData[0].
    /// </summary>
    public override void DeleteHookupFriend(List<string> ids)
    {
        if (SaveLoad.socialData.facebookID != null)
        {
            var query = ParseObject.GetQuery("SocialData").WhereEqualTo("facebookId", SaveLoad.socialData.facebookID);

            query.FindAsync().ContinueWith(result =>
                                            {
                if (result.IsFaulted || result.IsCanceled)
                {
                    actions.Enqueue(() =>
                    {
                        SuccessAndErrorManager.Instance.ShowErrorMessage(SuccessAndErrorManager.ErrorType.CantDeleteFriendHookup);
                    });

                    UnityEngine.Debug.Log("error " + result.Exception.InnerException.Message);
                }
                else
                {
                    var socialData = result.Result.ToList();
                    var dict = socialData[0].Get<Dictionary<string, object>>("hookupFriends").ToDictionary(k => k.Key, k => k.Value.ToString());

                    // dict.Remove ignores ids that are not present, so unknown ids change nothing
                    // locally but still trigger a lookup of that friend's row.
                    for (int i = 0; i < ids.Count; i++)
                    {
                        dict.Remove(ids[i]);

                        //updating value for other user
                        var queryOtherUser = ParseObject.GetQuery("SocialData").WhereEqualTo("facebookId", ids[i]);

                        // Each friend lookup runs on its own and updates the first row it returns.
                        // A failed friend save queues the delete error.
                        queryOtherUser.FindAsync().ContinueWith(t =>
                        {
                            var socialDataOtherUser = t.Result.ToList();
                            var dictOtherUser = socialDataOtherUser[0].Get<Dictionary<string, object>>("hookupFriends").ToDictionary(k => k.Key, k => k.Value.ToString());

                            dictOtherUser.Remove(SaveLoad.socialData.facebookID);

                            socialDataOtherUser[0]["hookupFriends"] = dictOtherUser;

                            socialDataOtherUser[0].SaveAsync().ContinueWith(x =>
                            {
                                if (x.IsFaulted || x.IsCanceled)
                                {
                                    actions.Enqueue(() =>
                                    {
                                        SuccessAndErrorManager.Instance.ShowErrorMessage(SuccessAndErrorManager.ErrorType.CantDeleteFriendHookup);
                                    });

                                    UnityEngine.Debug.Log("error " + (x.Exception != null ? x.Exception.InnerException.Message : "canceled"));
                                }
                                else
                                {
                                    UnityEngine.Debug.Log("hookup dictionay update");
                                }
                            });
                        });
                    }

                    // Written after the loop, so all removals in dict go out in one save.
                    // SaveAllAsync saves every row the query returned.
                    socialData[0]["hookupFriends"] = dict;
                    socialData.SaveAllAsync().ContinueWith(x =>
                    {
                        if (x.IsFaulted || x.IsCanceled)
                        {
                            actions.Enqueue(() =>
                            {
                                SuccessAndErrorManager.Instance.ShowErrorMessage(SuccessAndErrorManager.ErrorType.CantDeleteFriendHookup);
                            });

                            UnityEngine.Debug.Log("error " + (x.Exception != null ? x.Exception.InnerException.Message : "canceled"));
                        }
                        else
                        {
                            UnityEngine.Debug.Log("hookup dictionay update");
                            LoadHookupFriends();
                        }
                    });
                }
            });
        }
    }

    /// <summary>
    /// Adds each id not yet in the current user's map with status "pending" and saves after every
    /// addition. Ids already present keep their status. It proceeds only when exactly one
    /// SocialData row matches, and each successful save reloads the local list.
    /// </summary>
    public override void AddHookupFriend(List<string> ids)
    {
        if (SaveLoad.socialData.facebookID != null)
        {

            // Select limits the fetched row to the hookupFriends field.
            var query = ParseObject.GetQuery("SocialData").WhereEqualTo("facebookId", SaveLoad.socialData.facebookID).Select("hookupFriends");

            query.FindAsync().ContinueWith(result =>
            {
                if (result.IsFaulted || result.IsCanceled)
                {
                    actions.Enqueue(() =>
                    {
                        SuccessAndErrorManager.Instance.ShowErrorMessage(SuccessAndErrorManager.ErrorType.CantAddFriendToHookupList);
                    });

                    UnityEngine.Debug.Log("error " + result.Exception.InnerException.Message);
                }
                else
                {
                    var socialData = result.Result.ToList();

                    if (socialData.Count == 1)
                    {
                        UnityEngine.Debug.Log("count was 1");

                        var dict = socialData[0].Get<Dictionary<string, object>>("hookupFriends").ToDictionary(k => k.Key, k => k.Value.ToString());

                        UnityEngine.Debug.Log("dictinary has been get it");

                        for (int i = 0; i < ids.Count; i++)
                        {
                            if (!dict.ContainsKey(ids[i]))
                            {
                                UnityEngine.Debug.Log("no previuos action was add");
                                dict.Add(ids[i], "pending");

                                // Each save sends the dictionary as it stands. With ids [x, y]
                                // both new, the first save holds x and the second holds x and y.
                                socialData[0]["hookupFriends"] = dict;

                                socialData[0].SaveAsync().ContinueWith(x =>
                                {
                                    if (x.IsFaulted || x.IsCanceled)
                                    {
                                        actions.Enqueue(() =>
                                        {
                                            SuccessAndErrorManager.Instance.ShowErrorMessage(SuccessAndErrorManager.ErrorType.CantAddFriendToHookupList);
                                        });

                                        UnityEngine.Debug.Log("error " + (x.Exception != null ? x.Exception.InnerException.Message : "canceled"));
                                    }
                                    else
                                    {
                                        UnityEngine.Debug.Log("hookup dictionay update");
                                        LoadHookupFriends();
                                    }
                                });
                            }
                        }
                    }
                }
            });
        }
    }

    /// <summary>
    /// Declines an invitation by removing the current user's id from the inviter's map; the current
    /// user's own row is not touched. Here id is the inviter's facebookId. Failures are only
    /// logged, with no popup.
    /// </summary>
    public override void RejectFriendHookupInvitation(string id)
    {
        if (SaveLoad.socialData.facebookID != null)
        {
            var query = ParseObject.GetQuery("SocialData").WhereEqualTo("facebookId", id).Select("hookupFriends");

            query.FindAsync().ContinueWith(result =>
                                            {
                if (result.IsFaulted || result.IsCanceled)
                {
                    UnityEngine.Debug.Log("error " + result.Exception.InnerException.Message);
                }
                else
                {
                    var socialData = result.Result.ToList();

                    if (socialData.Count > 0)
                    {
                        var dict = socialData[0].Get<Dictionary<string, object>>("hookupFriends").ToDictionary(k => k.Key, k => k.Value.ToString());

                        dict.Remove(SaveLoad.socialData.facebookID);

                        socialData[0]["hookupFriends"] = dict;

                        // Only the first matching row was edited, so saving the whole list changes
                        // just that row.
                        socialData.SaveAllAsync().ContinueWith(x =>
                        {
                            if (x.IsFaulted || x.IsCanceled)
                            {
                                UnityEngine.Debug.Log("error " + (x.Exception != null ? x.Exception.InnerException.Message : "canceled"));
                            }
                            else
                            {
                                UnityEngine.Debug.Log("hookup dictionay update");
                                LoadHookupFriends();
                            }
                        });
                    }
                }
            });
        }
    }

    /// <summary>
    /// Accepts an invitation from id by fetching both rows in one Or query and setting each side's
    /// entry for the other to "accepted". This happens only while both sides have fewer accepted
    /// friends than SocialData.MAX_HOOKUP_FRIENDS_LIMIT. Over the limit, the current user's id is
    /// removed from the inviter's map and an error with a fast restart is queued. Both rows are
    /// saved either way, and success reloads the local list.
    /// </summary>
    public override void AcceptFriendHookupInvitation(string id)
    {
        if (SaveLoad.socialData.facebookID != null)
        {
            var queryOtherUser = ParseObject.GetQuery("SocialData").WhereEqualTo("facebookId", id);
            var queryCurrentUser = ParseObject.GetQuery("SocialData").WhereEqualTo("facebookId", SaveLoad.socialData.facebookID);

            var query = queryCurrentUser.Or(queryOtherUser);

            query.FindAsync().ContinueWith(result =>
            {
                if (result.IsFaulted || result.IsCanceled)
                {
                    actions.Enqueue(() =>
                    {
                        SuccessAndErrorManager.Instance.ShowErrorMessage(SuccessAndErrorManager.ErrorType.CantAddFriendToHookupList);
                    });

                    UnityEngine.Debug.Log("error " + result.Exception.InnerException.Message);
                }
                else
                {
                    var socialData = result.Result.ToList();

                    UnityEngine.Debug.Log("count " + socialData.Count);
                    // Requires exactly two rows; any other count ends the call without a popup.
                    if (socialData.Count == 2)
                    {
                        // The names follow result position, not ownership. socialData[0] may
                        // belong to either user, and the facebookId check below resolves which one
                        // it is.
                        var dictOtherUser = socialData[0].Get<Dictionary<string, object>>("hookupFriends").ToDictionary(k => k.Key, k => k.Value.ToString());
                        var dictMyUser = socialData[1].Get<Dictionary<string, object>>("hookupFriends").ToDictionary(k => k.Key, k => k.Value.ToString());

                        // Both users must be under the limit. If either has already reached it,
                        // the invitation is dropped instead of accepted.
                        if (NumberOfHookupFriends("accepted", dictOtherUser) < SocialData.MAX_HOOKUP_FRIENDS_LIMIT 
                            && NumberOfHookupFriends("accepted", dictMyUser) < SocialData.MAX_HOOKUP_FRIENDS_LIMIT )
                        {
                            // When row 0 is the inviter, its entry for the current user becomes
                            // accepted and the current user's map gains the inviter. Otherwise the
                            // roles swap: row 0 is the current user and gains id, and row 1 is the
                            // inviter. Add throws ArgumentException if the key already exists,
                            // while the indexer overwrites.
                            if (socialData[0].Get<string>("facebookId").Equals(id))
                            {
                                dictOtherUser[SaveLoad.socialData.facebookID] = "accepted";
                                dictMyUser.Add(id, "accepted");
                            }
                            else
                            {
                                dictOtherUser.Add(id, "accepted");
                                dictMyUser[SaveLoad.socialData.facebookID] = "accepted";
                            }
                        }
                        else
                        {
                            // Either branch removes the current user's id from the inviter's map,
                            // whichever position the inviter's row took.
                            if (socialData[0].Get<string>("facebookId").Equals(id))
                            {
                                dictOtherUser.Remove(SaveLoad.socialData.facebookID);
                            }
                            else
                            {
                                dictMyUser.Remove(SaveLoad.socialData.facebookID);
                            }

                            actions.Enqueue(() =>
                            {
                                SuccessAndErrorManager.Instance.ShowErrorMessage(SuccessAndErrorManager.ErrorType.CantAddFriendToHookupList, mustRestart: Restart.FastRestart);
                            });
                        }

                        UnityEngine.Debug.Log("update the info of players");
                        // Written back by position, matching the row each dictionary was read
                        // from.
                        socialData[0]["hookupFriends"] = dictOtherUser;
                        socialData[1]["hookupFriends"] = dictMyUser;

                        socialData.SaveAllAsync().ContinueWith(x =>
                        {
                            if (x.IsFaulted || x.IsCanceled)
                            {
                                actions.Enqueue(() =>
                                {
                                    SuccessAndErrorManager.Instance.ShowErrorMessage(SuccessAndErrorManager.ErrorType.CantAddFriendToHookupList);
                                });

                                UnityEngine.Debug.Log("error " + (x.Exception != null ? x.Exception.InnerException.Message : "canceled"));
                            }
                            else
                            {
                                UnityEngine.Debug.Log("hookup dictionay update");
                                LoadHookupFriends();
                            }
                        });
                    }
                }
            });
        }
    }

    /// <summary>
    /// Counts entries whose value equals value exactly. For {a: accepted, b: pending, c: accepted}
    /// and "accepted" it returns 2, and an empty map gives 0.
    /// </summary>
    private int NumberOfHookupFriends(string value, Dictionary<string, string> dict)
    {
        int count = 0;
        foreach(KeyValuePair<string,string> pair in dict)
        {
            if(pair.Value.Equals(value))
            {
                count++;
            }
        }

        return count;
    }
}
