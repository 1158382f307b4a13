/*
 * A special whose hermit crab pays its store reward when tapped, then again each time its effect
 * time (minutes) has passed. Only one can be in the tank.
 */
using System;
using UnityEngine;

public class HermitShell : Special
{
	private const string NextRewardKey = "hermit_time";

	private static HermitShell instance = null;

	public static HermitShell Instance
	{
		get { return instance; }
	}

	public override void Awake()
	{
		base.Awake();
		instance = this;
		nextActivation = PlayerPrefs.HasKey(NextRewardKey) ? DateTime.Parse(PlayerPrefs.GetString(NextRewardKey)) : DateTime.MinValue;
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	public void Reward()
	{
		if (mData == null || DateTime.Now < nextActivation)
		{
			return;
		}
		SaveLoad.gameData.RewardMoney(DataManager.Instance.GetSpecialReward(id), true);
		nextActivation = DateTime.Now.AddSeconds(DataManager.Instance.GetEffectTime(id) * 60);
		PlayerPrefs.SetString(NextRewardKey, nextActivation.ToString());
		SaveLoad.Save();
	}
}
