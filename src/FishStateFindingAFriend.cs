/*
 * Sends a fish toward another fish to play. Entry picks a partner, puts it into WaitingForAFriend
 * and steers toward where the partner stood. Once the two are within 10 units, this fish switches
 * to PlayingWithAFriend and the partner is told to play. With no partner available, the fish
 * returns to Swimming.
 */
using UnityEngine;
using UnitySteer.Behaviors;

public class FishStateFindingAFriend : FishState 
{
	Fish mFriend;
	public FishStateFindingAFriend(Fish fish)
	{
		mFish = fish;
	}
	
	public override void OnEnterState()
	{
		
		if(!FindAFriend())
		{
			mFish.ChangeState(FishStates.Swimming);
			return;
		}
		
		mFish.EnableMovement();
		
		// The target is taken once, from the partner's position at entry; the distance check in
		// OnUpdateState reads the partner's live position.
		mFish.steering.TargetPoint = mFriend.transform.position;
		mFish.steering.OnArrival += (Steering steering) => { OnReachedDestination(); };
	}
	
	public override void OnUpdateState()
	{
		
		if( Vector3.Distance(mFish.transform.position , mFriend.transform.position) < 10f)
		{
			Play();
		}
	}
	
	public override void OnLeaveState (FishStates newState)
	{
		// Replacing the delegate drops the arrival handler added on entry, so it cannot fire in a
		// later state.
		mFish.steering.OnArrival  = (Steering a) => {};
		mFish.SlowMovement();
	}
	
	public override void OnTouch ()
	{
		base.OnTouch();
	}
	
	/// <summary>
	/// Takes the first other fish found that is Idle or Swimming and not sleeping. It links that
	/// fish back through its Friend field and switches it to WaitingForAFriend. Returns false when
	/// no fish qualifies.
	/// </summary>
	bool FindAFriend()
	{
		var fishes = GameObject.FindObjectsOfType<Fish>();
		
		foreach(var fish in fishes)
		{
			if(fish != mFish)
			{
				if(fish.CurrentState == FishStates.Idle || fish.CurrentState == FishStates.Swimming)
				{
					if(!fish.isSleeping)	
					{
						mFriend = fish;
				
						mFriend.Friend = mFish;
						mFriend.ChangeState(FishStates.WaitingForAFriend);
						return true;
					}
				}
			}
		}
		
		return false;
	}
	
	void Play()
	{
		mFish.ChangeState(FishStates.PlayingWithAFriend);
		mFriend.PlayWithAFriend();
	}
	
	void OnReachedDestination()
	{
	}
}
