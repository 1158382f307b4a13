/*
 * Defines the base for data back ends, with an empty virtual method for each load, save, account
 * and friend operation. A subclass overrides only the ones it supports, and calls to the rest do
 * nothing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public abstract class Connection:MonoBehaviour {

    /// <summary>
    /// Load methods take the DataManager so an override can assign its JSON fields directly;
    /// leaving a field unset means nothing was loaded.
    /// </summary>
    public virtual void LoadData(DataManager dataManager)
    {
    }

    public virtual void LoadDialogData(DataManager dataManager)
    {
    }

    public virtual void LoadAlgaeData (DataManager dataManager)
    {
        
    }

    public virtual void SaveData(SimpleJSON.JSONNode storeData)
    {
    }

    public virtual void SaveDialogData(SimpleJSON.JSONNode dialogData)
    {
    }

    public virtual void SaveAlgaeData (SimpleJSON.JSONNode algaeData)
    {
        
    }

    /// <summary>
    /// Account methods return nothing, so any result has to reach the caller some other way than a
    /// return value.
    /// </summary>
    public virtual void SingupFacebookUser(string user_id, string access_token, System.DateTime expiration)
    {
    }

    public virtual void LinkFacebookToUser(string user_id, string access_token, System.DateTime expiration)
    {
    }

    public virtual void LoginParseUser(string user_id, string password)
    {
    }

    public virtual void SingupUserIntoParse(string user_id, string password)
    {
    }

    public virtual void SaveUserData()
    {
    }

    public virtual void LoadUserData()
    {
    }

    public virtual void SaveUserSocialData()
    {
       
    }

    public virtual void DeleteHookupFriend(List<string> ids)
    {
    }

    public virtual void AddHookupFriend(List<string> ids)
    {
    }
    public virtual void LoadHookupFriends()
    {
    }

    public virtual void RejectFriendHookupInvitation(string id)
    {
    }

    public virtual void AcceptFriendHookupInvitation(string id)
    {
    }
}
