/*
 * Edits the player's limited set of hookup friends as pending changes. ActivatePanel copies the
 * saved hookup ids into a working array and builds one toggle row per social friend. AddFriend and
 * DeleteFriend keep that array and a list of Add/Delete actions in step, cancelling opposite
 * actions instead of stacking them. UpdateHookupFriends sends the Add actions as requests, removes
 * Delete actions from the saved data and the data manager, then closes the panel and resets the
 * pending state.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using Parse;

/// <summary>
/// One pending change for a friend id, held until UpdateHookupFriends applies it.
/// </summary>
[Serializable]
public class HookupAction
{
    public string id;
    public FriendsHookupController.HookupActionType type;
}

public class FriendsHookupController : MonoBehaviour
{

    public enum HookupActionType
    {
        Add,
        Delete
    }

    public GameObject friendsHookupPanel;
    public GameObject friendsItemContainer;
    public GameObject friendsHookupUiElement;

    /// <summary>
    /// Working copy of the hookup slots, indexed up to SocialData.MAX_HOOKUP_FRIENDS_LIMIT. A null
    /// or empty entry is a free slot.
    /// </summary>
    private string[] _tempHookupFriends;
    private List<HookupAction> _friendsHookupActions;

    void Awake()
    {
        _friendsHookupActions = new List<HookupAction>();
    }

    public void LoadFriends()
    {
        SocialFeaturesManager.Instance.GetFriends();
        SocialFeaturesManager.Instance.FriendListUpdated += ActivatePanel;
        DataManager.Instance.LoadHookupFriends();
    }

    public void ActivatePanel(bool success)
    {
        // Cloned so that toggling rows only changes the working copy, never the saved array
        // itself.
        _tempHookupFriends = (string[])SaveLoad.socialData.hookupFriends.Clone();
        friendsHookupPanel.SetActive(true);
        if (success)
        {
            if (SocialFeaturesManager.Instance.friends.Count > 0)
            {
                friendsItemContainer.GetComponent<RectTransform>().sizeDelta = new Vector2(friendsItemContainer.GetComponent<RectTransform>().rect.width, 128 * (SocialFeaturesManager.Instance.friends.Count));
                for (int i = 0; i < SocialFeaturesManager.Instance.friends.Count; i++)
                {
                    GameObject go = (GameObject)Instantiate(friendsHookupUiElement, Vector3.zero, Quaternion.identity);
                    go.GetComponent<FriendsHookUpUIElement>().SetName(SocialFeaturesManager.Instance.friends[i].name);
                    go.GetComponent<FriendsHookUpUIElement>().SetID(SocialFeaturesManager.Instance.friends[i].id);
                    go.GetComponent<FriendsHookUpUIElement>().SetImage(SocialFeaturesManager.Instance.friends[i].picture);
                    go.GetComponent<FriendsHookUpUIElement>().SetSocialNetwork(SocialFeaturesManager.Instance.friends[i].from);
                    go.GetComponent<FriendsHookUpUIElement>()._hookupController = this;
                    if (SaveLoad.socialData.IsFriendHookup(SocialFeaturesManager.Instance.friends[i].id))
                    {
                        // Set before AddListenerToToggle runs, so pre-checking a saved hookup does
                        // not call AddFriend or queue an action.
                        go.GetComponent<FriendsHookUpUIElement>().toggle.isOn = true;
                    }
                    go.transform.SetParent(friendsItemContainer.transform);
                    go.transform.localPosition = Vector3.zero;
                    go.transform.localScale = Vector3.one;
                    go.GetComponent<FriendsHookUpUIElement>().AddListenerToToggle();
                }
            }
            else
                SuccessAndErrorManager.Instance.ShowErrorMessage(SuccessAndErrorManager.ErrorType.CantFillFriendList, 1);
        }
        else
            SuccessAndErrorManager.Instance.ShowErrorMessage(SuccessAndErrorManager.ErrorType.CantFillFriendList, 0);
    }

    public void DeactivatePanel()
    {
        DestroyObjects();
        UiController.Instance.ChangeState(GameState.OnFriendsMenu);
        SocialFeaturesManager.Instance.FriendListUpdated -= ActivatePanel;
        friendsHookupPanel.SetActive(false);
    }

    private void DestroyObjects()
    {
        int childCount = friendsItemContainer.transform.childCount - 1;
        while (childCount >= 0)
        {
            Destroy(friendsItemContainer.transform.GetChild(childCount--).gameObject);
        }
    }

    public void UpdateHookupFriends()
    {
        // FindAll returns an empty list when nothing matches, so with no pending adds an empty
        // request is sent.
        List<HookupAction> hookupRequest = _friendsHookupActions.FindAll(x=> x.type == HookupActionType.Add);
        SocialFeaturesManager.Instance.SendHookupRequest(hookupRequest);
        List<HookupAction> hookupDeleteRequest = _friendsHookupActions.FindAll(x => x.type == HookupActionType.Delete);
        List<string> idsToDelete = new List<string>();
        if (hookupDeleteRequest != null)
        {
            foreach (HookupAction action in hookupDeleteRequest)
            {
                SaveLoad.socialData.DeleteFriend(action.id);
                idsToDelete.Add(action.id);
            }
            DataManager.Instance.DeleteHookupFriend(idsToDelete);
        }
        DeactivatePanel();
        _friendsHookupActions.Clear();
        // A fresh array of empty slots; ActivatePanel replaces it with a clone of the saved slots
        // the next time the panel opens.
        _tempHookupFriends = new string[SocialData.MAX_HOOKUP_FRIENDS_LIMIT];
    }

    /// <summary>
    /// Returns false only when no slot is free. A friend not yet saved takes the first empty slot
    /// and an Add is queued. For a saved friend with a pending Delete, the Delete is cancelled and
    /// a slot is refilled. For example, with slots [a,b,c] and a limit of 3, unchecking a gives
    /// ["",b,c] plus Delete a, and checking a again restores [a,b,c] with no actions. A saved
    /// friend with no pending Delete returns true unchanged.
    /// </summary>
    public bool AddFriend(string id)
    {
        bool success = false;
        if(!SaveLoad.socialData.IsFriendHookup(id))
        {
            int pos = 0;
            while (!success && pos < SocialData.MAX_HOOKUP_FRIENDS_LIMIT)
            {
                //Si el espacio esta vacio agrega al friend
                if (String.IsNullOrEmpty(_tempHookupFriends[pos]))
                {
                    _tempHookupFriends[pos] = id;
                    success = true;
                    HookupAction action = new HookupAction();
                    action.id = id;
                    action.type = HookupActionType.Add;
                    _friendsHookupActions.Add(action);
                }
                else
                {
                    pos++;
                }
            }
        }
        else
        {
            success = true;
            HookupAction action = _friendsHookupActions.Find(request => request.id.Equals(id) && request.type == HookupActionType.Delete);
            if(action!=null)
            {
                // Any free slot is accepted; the index is -1 when the array is full, and the
                // re-check is then refused.
                int pos = Array.FindIndex(_tempHookupFriends, String.IsNullOrEmpty);
                success = pos >= 0;
                if (success)
                {
                    _tempHookupFriends[pos] = id;
                    _friendsHookupActions.Remove(action);
                }
            }
        }
        return success;
    }

    /// <summary>
    /// Clears the slot holding id. For a saved friend it queues a Delete. For a friend added in
    /// this session it drops the pending Add instead, so adding and then removing leaves no action.
    /// If id is in no slot, nothing changes.
    /// </summary>
    public void DeleteFriend(string id)
    {
        bool success = false;
        for (int pos = 0; pos < SocialData.MAX_HOOKUP_FRIENDS_LIMIT && !success;pos++)
        {
            if (!String.IsNullOrEmpty(_tempHookupFriends[pos]) && _tempHookupFriends[pos].Equals(id))
            {
                _tempHookupFriends[pos] = String.Empty;
                success = true;
                if(SaveLoad.socialData.IsFriendHookup(id))
                {
                    HookupAction action = new HookupAction();
                    action.id = id;
                    action.type = HookupActionType.Delete;
                    _friendsHookupActions.Add(action);
                }
                else
                {
                    _friendsHookupActions.RemoveAll(request => request.id.Equals(id) && request.type == HookupActionType.Add);
                }
            }
        }
    }
}
