/*
 * Keeps a fish parked in a hidden spot for a random 10 to 20 seconds. Entry turns off wander and
 * obstacle steering, stops the vehicle and copies the spot's rotation. Updates move on to
 * LeavingHiddenSpot when time is up, or to ChasingFood when the tank has food; a touch also sends
 * the fish out.
 */
using UnityEngine;

public class FishStateHidden : FishState
{
	const float minHiddenTime = 10.0f;
	const float maxHiddenTime = 20.0f;
	
	float mHiddenTime;
	float mEnteringTime;
	
	public FishStateHidden(Fish fish) 
	{
		mFish = fish;
	}
	
	public override void OnEnterState()
	{
		mEnteringTime = Time.time;
		mHiddenTime = Random.Range(minHiddenTime,maxHiddenTime);
		
		mFish.GetComponent<UnitySteer.Behaviors.SteerForWander>().enabled = false;
		mFish.GetComponent<UnitySteer.Behaviors.SteerForSphericalObstacles>().enabled = false;
		mFish.Vehicle.Stop();
		
		// CurrentSpot is read without a null check. SwimmingToHiddenSpot only steers a fish here
		// when that spot is set.
		mFish.transform.rotation = mFish.CurrentSpot.transform.rotation;
		
	}
	
	public override void OnUpdateState()
	{
		if(Time.time - mEnteringTime >= mHiddenTime)
		{
			mFish.ChangeState(FishStates.LeavingHiddenSpot);
		}
		
		// Both checks can pass in the same update, in which case the ChasingFood call is made
		// second.
		if(Tank.Instance != null && Tank.Instance.IsFoodAvailable())
		{
			mFish.ChangeState(FishStates.ChasingFood);
		}
	}
	
	public override void OnTouch()
	{
		base.OnTouch();
		mFish.ChangeState(FishStates.LeavingHiddenSpot);
	}
}
