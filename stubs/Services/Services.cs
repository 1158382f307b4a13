/*
 * Stand-ins for the ad (AdBuddiz), analytics (Mixpanel) and referral (Branch) services: plain,
 * printing what they are asked. A rewarded video is ready once fetched and, when shown, is watched
 * to the end. The referral service has no parameters and no credits to give.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Standin;
using UnityEngine;

public static class AdBuddizBinding
{
	internal static bool videoFetched;

	public static void SetAndroidPublisherKey(string key) { Debug.Log("[ads] Android publisher key set"); }

	public static void SetIOSPublisherKey(string key) { Debug.Log("[ads] iOS publisher key set"); }

	public static void CacheAds() { Debug.Log("[ads] caching ads"); }

	public static class RewardedVideo
	{
		public static void Fetch()
		{
			videoFetched = true;
			Debug.Log("[ads] rewarded video fetched");
		}

		public static bool IsReadyToShow() { return videoFetched; }

		public static void Show()
		{
			if (!videoFetched) return;
			Debug.Log("[ads] rewarded video shown and watched to the end");
			Player.Post(AdBuddizRewardedVideoManager.Complete);
		}
	}
}

public static class AdBuddizRewardedVideoManager
{
	public static event Action didComplete;

	internal static void Complete()
	{
		if (didComplete != null) didComplete();
	}
}

public static class Mixpanel
{
	public static void SendEvent(string eventName) { SendEvent(eventName, null); }

	/// <summary>
	/// Events and their properties are only printed to the log; none is sent to Mixpanel.
	/// </summary>
	public static void SendEvent(string eventName, Dictionary<string, object> properties)
	{
		string detail = properties == null ? "" : " " + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value));
		Debug.Log("[analytics] " + eventName + detail);
	}
}

public static class Branch
{
	public delegate void BranchCallbackWithParams(Dictionary<string, object> parameters, string error);
	public delegate void BranchCallbackWithBool(bool changed, string error);

	public static void initSession(BranchCallbackWithParams callback)
	{
		Debug.Log("[referrals] session started");
		Player.Post(() => callback(new Dictionary<string, object>(), null));
	}

	public static void loadRewards(BranchCallbackWithBool callback)
	{
		Debug.Log("[referrals] rewards loaded");
		Player.Post(() => callback(false, null));
	}

	/// <summary>
	/// Always 0, and redeemRewards only prints, so no credit balance is kept, unlike Branch, which
	/// reports the balance it holds for the user.
	/// </summary>
	public static int getCredits() { return 0; }

	public static void redeemRewards(int count) { Debug.Log("[referrals] redeemed " + count + " credits"); }
}
