/*
 * Joins the Facebook controller to the game: it logs in, loads the friends who play and tells the
 * lists when they are in (FriendListUpdated), invites friends, sends hook-up requests and records
 * them as pending on the backend, and reads the hook-up requests friends sent, asking the player
 * to accept or reject each, then deleting it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SocialFeaturesManager : MonoBehaviour
{
	public enum NotificationType
	{
		Hookup
	}

	public enum SocialMediaType
	{
		Facebook
	}

	public List<Friend> friends = new List<Friend>();
	public List<Request> requests = new List<Request>();

	public event Action<bool> FriendListUpdated;

	private FacebookAPIController facebook;

	private static SocialFeaturesManager instance = null;

	public static SocialFeaturesManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<SocialFeaturesManager>();
			}
			return instance;
		}
	}

	private FacebookAPIController Facebook
	{
		get
		{
			if (facebook == null)
			{
				facebook = FindObjectOfType<FacebookAPIController>();
				facebook.FacebookFriendsLoaded += OnFriendsLoaded;
				facebook.FacebookFriendsInvited += OnFriendsInvited;
				facebook.AppRequestLoaded += OnRequestsLoaded;
			}
			return facebook;
		}
	}

	void OnDestroy()
	{
		if (facebook != null)
		{
			facebook.FacebookFriendsLoaded -= OnFriendsLoaded;
			facebook.FacebookFriendsInvited -= OnFriendsInvited;
			facebook.AppRequestLoaded -= OnRequestsLoaded;
		}
	}

	public void GetFriends()
	{
		Facebook.GetFacebookFriends();
	}

	private void OnFriendsLoaded(bool success)
	{
		if (FriendListUpdated != null)
		{
			FriendListUpdated(success);
		}
	}

	public void requestLogin()
	{
		Facebook.RequestLogin();
	}

	public void InviteFriends(SocialMediaType type)
	{
		Facebook.AppRequestToNonUsers();
	}

	private void OnFriendsInvited(int count)
	{
		MessagePopup.Instance.Show(count == 1 ? "1 friend invited." : count + " friends invited.");
	}

	public void SendHookupRequest(List<HookupAction> hookups)
	{
		if (hookups.Count > 0)
		{
			Facebook.AddRequestToBeSend(hookups.Select(h => h.id).ToList());
		}
	}

	public void AddPendingSolicitationsToParse(List<string> ids)
	{
		DataManager.Instance.AddHookupFriend(new List<string>(ids));
	}

	public void AskForNotifications()
	{
		Facebook.CheckForRequests();
	}

	private void OnRequestsLoaded()
	{
		AskNext();
	}

	private void AskNext()
	{
		if (requests.Count == 0)
		{
			return;
		}
		Request request = requests[0];
		ConfirmationPopupMessage.Instance.Show(request.senderName + " wants to hook up with you. Accept?", accept =>
		{
			if (accept)
			{
				DataManager.Instance.AcceptFriendHookupInvitation(request.senderId);
			}
			else
			{
				DataManager.Instance.RejectFriendHookupInvitation(request.senderId);
			}
			Facebook.DeleteRequest(request.id);
			requests.Remove(request);
			AskNext();
		}, true);
	}
}
