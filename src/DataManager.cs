/*
 * Keeps the store, dialog and algae JSON tables for the game and routes persistence through an
 * array of Connection back ends, indexed by the ConnectionTypes enum. At Start it asks each
 * connection in turn to load each table until one fills it. Lookup methods scan a table's
 * "results" array for the first entry with a matching id and return a default when nothing
 * matches. LoadAlgaeData and LoadItemsData defer their work through waitForReady until StoreData
 * is set, then push the table values into Tank and the item prefabs.
 */
using UnityEngine;
using System.Linq;
using System;
using System.Collections;
using System.Collections.Generic;

public class DataManager : MonoBehaviour
{

    /// <summary>
    /// These values double as indices into Connections, so the remote back end must sit at slot 0
    /// and the local one at slot 1.
    /// </summary>
    private enum ConnectionTypes
    {
        remote,
        local
    }


    public bool dataLoaded;
    public Connection[] Connections;

    //JSONS
    public SimpleJSON.JSONNode StoreData;
    public SimpleJSON.JSONNode DialogData;
    public SimpleJSON.JSONNode AlgaeData;

    public bool savingUserData;
    public bool loadingUserData;

    private static DataManager instance = null;
    /// <summary>
    /// Looked up lazily with FindObjectOfType on first use and cached; it stays null, and is
    /// searched for again on each access, while no DataManager exists.
    /// </summary>
    public static DataManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<DataManager>();
            }
            return instance;
        }
    }

    public void Awake()
    {
        // Keeps this object, and the tables it holds, alive across scene loads.
        DontDestroyOnLoad(gameObject);
    }

    private void Start()
    {
        // Each loop stops at the first connection that sets the field. With Connections holding
        // remote then local, a remote LoadData that leaves StoreData null lets the local one try;
        // if none sets it, StoreData stays null and waitForReady keeps waiting.
        int i = 0;
        while (StoreData == null && Connections.Length > i)
        {
            Connections[i].LoadData(this);
            i++;
        }

        i = 0;
        while (DialogData == null && Connections.Length > i)
        {
            Connections[i].LoadDialogData(this);
            i++;
        }

        i = 0;
        while (AlgaeData == null && Connections.Length > i)
        {
            Connections[i].LoadAlgaeData(this);
            i++;
        }
    }

    /// <summary>
    /// Linear search for the first result whose id_dialog matches; returns an empty string if
    /// DialogData is null or no entry matches.
    /// </summary>
    public string GetDialog(int idDialog)
    {
        string str = string.Empty;
        if (DialogData != null)
        {
            int i = 0;
            bool found = false;
            while (DialogData["results"].Count > i && !found)
            {
                if (DialogData["results"][i]["id_dialog"].AsInt == idDialog)
                {
                    str = DialogData["results"][i]["text_dialog"].Value;
                    found = true;
                }
                else
                    i++;
            }
        }
        return str;
    }

    /// <summary>
    /// Same search as GetDialog, but yields num_times_to_show, or 0 when nothing matches.
    /// </summary>
    public int GetNumTimesToShow(int idDialog)
    {
        int numTimesToShow = 0;
        if (DialogData != null)
        {
            int i = 0;
            bool found = false;
            while (DialogData["results"].Count > i && !found)
            {
                if (DialogData["results"][i]["id_dialog"].AsInt == idDialog)
                {
                    numTimesToShow = DialogData["results"][i]["num_times_to_show"].AsInt;
                    found = true;
                }
                else
                    i++;
            }
        }

        return numTimesToShow;
    }

    /// <summary>
    /// Waits for StoreData, not AlgaeData, before running. It then passes each result's phase,
    /// time_span and percentage to Tank.AddPhaseData in array order and calls Tank.SetDirty once.
    /// If AlgaeData is still null at that point, nothing is added.
    /// </summary>
    public void LoadAlgaeData()
    {
        StartCoroutine(waitForReady((bool ready) =>
        {
            if (ready)
            {
                if (AlgaeData != null)
                {
                    for (int i = 0; i < AlgaeData["results"].Count; i++)
                    {
                        Tank.Instance.AddPhaseData(AlgaeData["results"][i]["phase"].AsInt, AlgaeData["results"][i]["time_span"].AsInt, AlgaeData["results"][i]["percentage"].AsFloat);
                    }
                    Tank.Instance.SetDirty();
                }
            }
        }));
    }


    /// <summary>
    /// Saves always go through the local connection, whichever connection supplied the table.
    /// </summary>
    public void SaveStore()
    {
        Connections[(int)ConnectionTypes.local].SaveData(StoreData);
    }

    public void SaveDialogData()
    {
        Connections[(int)ConnectionTypes.local].SaveDialogData(DialogData);
    }

    public void SaveAlgaeData()
    {
        Connections[(int)ConnectionTypes.local].SaveAlgaeData(AlgaeData);
    }

    /// <summary>
    /// Copies the matching store entry's fields into item. Amount is set only for Food and
    /// Medicine, so other categories keep their existing amount, and an unmatched id leaves item
    /// unchanged.
    /// </summary>
    public void fillUIItem(int idItem, UiItem item)
    {
        if (StoreData != null)
        {
            int i = 0;
            bool found = false;
            while (StoreData["results"].Count > i && !found)
            {
                if (StoreData["results"][i]["id_item"].AsInt == idItem)
                {
                    item.price = StoreData["results"][i]["price"].AsInt;
                    item.name = (string)StoreData["results"][i]["name"];
                    item.description = (string)StoreData["results"][i]["description"];
                    item.category = (ItemCategory)StoreData["results"][i]["category"].AsInt;
                    if (item.category == ItemCategory.Food || item.category == ItemCategory.Medicine)
                        item.amount = StoreData["results"][i]["amount"].AsInt;

                    found = true;
                }
                else
                    i++;
            }
        }
    }

    /// <summary>
    /// Returns effect_time for the first matching item, or 0 when the table is missing or no item
    /// matches.
    /// </summary>
    public float GetEffectTime(int idItem)
    {
        float time = 0.0f;
        if (StoreData != null)
        {
            int i = 0;
            bool found = false;
            while (StoreData["results"].Count > i && !found)
            {
                if (StoreData["results"][i]["id_item"].AsInt == idItem)
                {

                    time = StoreData["results"][i]["effect_time"].AsFloat;
                    found = true;
                }
                else
                    i++;
            }
        }
        return time;
    }

    /// <summary>
    /// Returns 0 under the same conditions as GetEffectTime.
    /// </summary>
    public int GetSpecialReward(int idItem)
    {
        int reward = 0;
        if (StoreData != null)
        {
            int i = 0;
            bool found = false;
            while (StoreData["results"].Count > i && !found)
            {
                if (StoreData["results"][i]["id_item"].AsInt == idItem)
                {
                    reward = StoreData["results"][i]["reward"].AsInt;
                    found = true;
                }
                else
                    i++;
            }
        }
        return reward;
    }

    /// <summary>
    /// Account and social calls all go to the remote connection.
    /// </summary>
    public void SingupFacebook(string user_id, string access_token, System.DateTime expiration_timestamp)
    {
        Connections[(int)ConnectionTypes.remote].SingupFacebookUser(user_id, access_token, expiration_timestamp);
    }

    public void LinkFacebookToUser(string user_id, string access_token, System.DateTime expiration_timestamp)
    {
        Connections[(int)ConnectionTypes.remote].LinkFacebookToUser(user_id, access_token, expiration_timestamp);
    }
    public void SingupParseUser(string user_id, string password)
    {
        Connections[(int)ConnectionTypes.remote].SingupUserIntoParse(user_id, password);
    }
    public void LoginParseUser(string user_id, string password)
    {
        Connections[(int)ConnectionTypes.remote].LoginParseUser(user_id, password);
    }

    public void LoadItemsData()
    {
        StartCoroutine(waitForReady((bool ready) =>
        {
            if (ready)
            {
                // Replaces the factory list with every GameObject under Resources/Items; prefabs
                // without an Item component stay in the list but are skipped here.
                ItemFactory.Instance.itemsList = new List<GameObject>(Resources.LoadAll("Items", typeof(GameObject)).Cast<GameObject>());

                foreach(GameObject prefab in ItemFactory.Instance.itemsList)
                {
                    Item itemScript = prefab.GetComponent<Item>();
                    if (itemScript != null)
                    {
                        int i = 0;
                        bool found = false;

                        while (found == false && i < StoreData["results"].Count)
                        {
                            if (StoreData["results"][i]["id_item"].AsInt == itemScript.id)
                            {
                                itemScript.name = (string)StoreData["results"][i]["name"];
                                itemScript.category = (ItemCategory)StoreData["results"][i]["category"].AsInt;

                                if (itemScript.category == ItemCategory.Fish)
                                {
                                    Fish fishScript = itemScript as Fish;
                                    if (fishScript != null)
                                    {
                                        SimpleJSON.JSONNode node = StoreData["results"][i];

                                        // Table times are in minutes and are stored in seconds, so
                                        // normal_time 2 gives timeToBecomeHungry 120. Each timer
                                        // reads the previous stage's column, so hungry_time feeds
                                        // timeToBecomeSick.
                                        fishScript.timeToBecomeHungry = node["normal_time"].AsFloat * 60;
                                        fishScript.timeToBecomeSick = node["hungry_time"].AsFloat * 60;
                                        fishScript.timeToBecomeDead = node["sick_time"].AsFloat * 60;
                                        fishScript.diet = node["diet"].AsInt;

                                        // awakeMode is parsed by enum member name only when
                                        // present; Enum.Parse throws for a name that FishAwakeMode
                                        // does not define.
                                        if (!string.IsNullOrEmpty(node["awakeMode"].Value))
                                            fishScript.awakeMode = (FishAwakeMode)Enum.Parse(typeof(FishAwakeMode), node["awakeMode"].Value);
                                    }
                                }
                                else if (itemScript.category == ItemCategory.Plant)
                                {
                                    Plant plantScript = itemScript as Plant;

                                    plantScript.totalGrowTime = StoreData["results"][i]["normal_time"].AsFloat * 60;
                                    itemScript.canPlaceOver = StoreData["results"][i]["can_place_over"].AsBool;
                                }

                                found = true;
                            }
                            else
                            {
                                i++;
                            }
                        }
                    }
                }

                // Set only after every prefab has been processed, so readers can wait on it.
                dataLoaded = true;
            }
        }));

        // Runs immediately, before the deferred coroutine body, so it logs StoreData as it is at
        // call time.
        Debug.Log(StoreData);
    }

    public void LoadUserData()
    {
        Connections[(int)ConnectionTypes.remote].LoadUserData();
    }

    public void SaveUserData()
    {
        // Raised before the remote call; this class never clears it.
        savingUserData = true;
        Connections[(int)ConnectionTypes.remote].SaveUserData();
    }

    public void SaveUserSocialData()
    {
        Connections[(int)ConnectionTypes.remote].SaveUserSocialData();
    }

    public void DeleteHookupFriend(List<string> ids)
    {
        Connections[(int)ConnectionTypes.remote].DeleteHookupFriend(ids);
    }

    public void AddHookupFriend(List<string> ids)
    {
        Connections[(int)ConnectionTypes.remote].AddHookupFriend(ids);
    }

    public void LoadHookupFriends()
    {
        Connections[(int)ConnectionTypes.remote].LoadHookupFriends();
    }

    public void RejectFriendHookupInvitation(string id)
    {
        Connections[(int)ConnectionTypes.remote].RejectFriendHookupInvitation(id);
    }

    public void AcceptFriendHookupInvitation(string id)
    {
        Connections[(int)ConnectionTypes.remote].AcceptFriendHookupInvitation(id);
    }

    /// <summary>
    /// Checks once per frame and calls back with true once StoreData is set; the callback never
    /// receives false.
    /// </summary>
    private IEnumerator waitForReady(System.Action<bool> ready)
    {
        while (StoreData == null)
        {
            yield return null;
        }
        ready(true);
    }
}
