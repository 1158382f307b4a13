/*
 * Takes a fish from a hidden spot's entrance into the spot itself. Entry keeps steering on with
 * wander and obstacle steering off, lets the vehicle move and targets CurrentSpot's position.
 * Arrival switches to Hidden; with no spot, the fish falls back to Swimming.
 */
using UnityEngine;
using UnitySteer.Behaviors;

public class FishStateSwimmingToHiddenSpot : FishState
{
	public FishStateSwimmingToHiddenSpot(Fish fish) 
	{
		mFish = fish;
	}
	
	public override void OnEnterState()
	{
		mFish.steering.enabled = true;
		mFish.steerForWander.enabled = false;
		mFish.steerForObstacles.enabled = false;
		mFish.Vehicle.CanMove = true;
		
		mFish.steering.OnArrival += (Steering steering) => { OnReachedDestination(); };
		SetTarget();
	}
	
	public override void OnUpdateState()
	{
		base.OnUpdateState();
	}
	
	public override void OnLeaveState (FishStates newState)
	{
		// Only the arrival handler is cleared here; wander and obstacle steering are left off.
		mFish.steering.OnArrival  = (Steering a) => {};
	}
	
	public override void OnTouch()
	{
		base.OnTouch();
	}
	
	public void SetTarget()
	{
		if(mFish.CurrentSpot != null)
		{
			mFish.steering.TargetPoint = mFish.CurrentSpot.transform.position;
		}
		else
		{
			mFish.ChangeState(FishStates.Swimming);
		}
	}
	
	void OnReachedDestination()
	{
		mFish.ChangeState(FishStates.Hidden);
	}
}
