/*
 * Serializable records for saved game state: fish, plants, decorations, special items, onboarding
 * progress, the player, the tank, daily steps and social info. Each constructor only fills
 * defaults, and most stamp the current local time where a time field matters. SocialData is the
 * only type with behavior: it keeps four fixed friend slots, where an empty string marks a free
 * slot, and AddFriend, DeleteFriend and IsFriendHookup scan those slots.
 */
using UnityEngine;
using System;

[System.Serializable]
public class Data
{	
	public Data ()
	{
	}
}

[System.Serializable]
public class FishData : Data
{
	public int id;
	public float mTimeForNextState;
	public FishStates mCurrentState;
	public DateTime mLastFullyFed;
	
	/// <summary>
	/// Sets the fully-fed time to the local time at creation, so a new fish counts as fed from the
	/// moment it is made.
	/// </summary>
	public FishData (int id)
	{
		this.id = id;
		this.mLastFullyFed = DateTime.Now;
	}
}

[System.Serializable]
public class PlantData : Data
{
	public int id;
	public PlantStates mState;
	public int mSpotId;
	public DateTime mLastUpdate;
	public bool mIsPlacedAtTheFlor;
	public float mPosX;
	public float mPosY;
	public float mPosZ;	
	
	/// <summary>
	/// A new plant starts as a Seed and is not placed on the floor. Its position is zeroed until it
	/// is placed.
	/// </summary>
	public PlantData (int id)
	{		
		this.id = id;
		this.mState = PlantStates.Seed;
		this.mLastUpdate = DateTime.Now;
		this.mIsPlacedAtTheFlor = false;
		this.mPosX = 0f;
		this.mPosY = 0f;
		this.mPosZ = 0f;
	}
}

[System.Serializable]
public class DecorativeData : Data
{
	public int id;
	public float mPosX;
	public float mPosY;
	public float mPosZ;
	public DateTime finishTime;

	/// <summary>
	/// Only the id is set. finishTime keeps the default DateTime value until other code assigns it.
	/// </summary>
	public DecorativeData (int id)
	{
		this.id = id;
	}
}

[System.Serializable]
public class SpecialData : Data
{
	public int id;

	public SpecialData (int id)
	{
		this.id = id;
	}
}

[System.Serializable]
public class OnboardingData
{
	public GameState mCurrentState;
	public bool mIsCompleted;
	
	public OnboardingData(){
		mCurrentState = GameState.OnboardingPermission;
		mIsCompleted = false;
	}
}

[System.Serializable]
public class PlayerData : Data
{
	public int mMoneySpent;
	public int mMoney;
	public bool mMedicine;
	public string mParserId;
	public DateTime mLastTimeUsed;
	public DateTime mLastTimeSync;
	public int mFirstDaySteps;
	public bool mLinkedToFacebook;
	
	public PlayerData(){
		mMoneySpent = 0;
		mMoney = 0;
		mLinkedToFacebook = false;
	}
}

[System.Serializable]
public class TankData
{
	public DateTime mLastTimeCleaned;
	
	public TankData ()
	{
		mLastTimeCleaned = DateTime.Now;
	}
}

[System.Serializable]
public class StepsData{
	
	public DateTime mDate;
	public int mSteps;
	
	public StepsData(DateTime dateTime,int steps){
		mDate = dateTime;
		mSteps = steps;
	}
}

[System.Serializable]
public class SocialData
{	
	public const int MAX_HOOKUP_FRIENDS_LIMIT = 4;	
	/// <summary>
	/// Fixed-size slot array. A null or empty entry is a free slot, and the loops below scan up to
	/// MAX_HOOKUP_FRIENDS_LIMIT entries.
	/// </summary>
	public string[] hookupFriends;
	
	public int totalSteps;
	public int money;	
	public bool mTankVisibility;
	public bool mStepsVisibility;
	public string facebookID;
	
	public SocialData ()
	{		
		// The array length must be at least MAX_HOOKUP_FRIENDS_LIMIT, because every loop indexes
		// up to that constant.
		hookupFriends = new string[]{string.Empty,string.Empty,string.Empty,string.Empty};
	}
	
	/// <summary>
	/// Rejects duplicates through IsFriendHookup, then fills the first free slot. For example,
	/// slots ["a","","b",""] plus "c" puts "c" at index 1. Returns false when the id is already
	/// present or all four slots are taken.
	/// </summary>
	public bool AddFriend (string id)
	{
		bool added = false;
		
		if (!IsFriendHookup(id)) {
			for (int i = 0; i < MAX_HOOKUP_FRIENDS_LIMIT && !added; i++) {
				if (string.IsNullOrEmpty(hookupFriends[i])) {
					hookupFriends[i] = id;
					added = true;
				}
			}
		}
		
		return added;
	}
	
	/// <summary>
	/// Clears only the first matching slot and leaves a gap that AddFriend will reuse. Does nothing
	/// if the id is absent.
	/// </summary>
	public void DeleteFriend(string id)
	{
		bool deleted = false;
		
		for (int i = 0; i < MAX_HOOKUP_FRIENDS_LIMIT && !deleted; i++) {
			if(!string.IsNullOrEmpty(hookupFriends[i]) && hookupFriends[i].Equals(id))
			{							
				hookupFriends[i] = string.Empty;
				deleted = true;
			}
		}
	}
	
	/// <summary>
	/// Empty slots are skipped, so an empty or null id never matches and returns false.
	/// </summary>
	public bool IsFriendHookup(string id){		
		bool found = false;		
		for (int i = 0; i < MAX_HOOKUP_FRIENDS_LIMIT && !found; i++) {
			if(!string.IsNullOrEmpty(hookupFriends[i]) && hookupFriends[i].Equals(id))
			{										
				found = true;
			}
		}		
		return found;
	}	
}
