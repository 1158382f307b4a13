/*
 * Holds a fish for a random 0.5 to 3 seconds before it swims again. A drag goes to
 * FollowingTheFinger in normal play or to Dragged in tank-edit mode.
 */
using UnityEngine;

public class FishStateIdle : FishState
{
	const float minIdleTime = 0.5f;
	const float maxIdleTime = 3.0f;
	
	float mIdleTime;
	float mEnteringTime;
	
	public FishStateIdle(Fish fish) 
	{
		mFish = fish;
	}
	
	public override void OnEnterState()
	{
		mEnteringTime = Time.time;
		mIdleTime = Random.Range(minIdleTime,maxIdleTime);
	}
	
	public override void OnUpdateState()
	{
		// For example, with an entry at 12.0 seconds and mIdleTime 1.5, the switch happens on the
		// first update at or after 13.5.
		if(Time.time - mEnteringTime >= mIdleTime)
		{
			mFish.ChangeState(FishStates.Swimming);
		}
		
		base.OnUpdateState();
	}
	
	public override void OnTouch()
	{	
		base.OnTouch();
	}
	
	public override void OnDragFish()
	{
		
		
		// In any other UI state a drag does nothing.
		if(UiController.Instance.State == GameState.Normal)
		{
			mFish.ChangeState(FishStates.FollowingTheFinger);
			
		}
		else if(UiController.Instance.State == GameState.FishTankEditable)
		{
			mFish.ChangeState(FishStates.Dragged);
		}
	}
}
