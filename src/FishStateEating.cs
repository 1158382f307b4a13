/*
 * Plays the eat animation, then counts one eaten item. Entry stops the vehicle and fires OnEat.
 * Updates wait until the animator's base layer reports fish_eat; on the following update the fish
 * eats and moves to Hungry or Happy, depending on isHungry.
 */
using UnityEngine;

public class FishStateEating : FishState
{
	bool mAnimationStarted = false;
	
	public FishStateEating(Fish fish)
	{
		mFish = fish;
	}
	
	public override void OnEnterState()
	{
		mFish.Vehicle.Stop();
		mFish.FishAnimator.SetTrigger("OnEat");
	}
	
	public override void OnUpdateState()
	{
		// This flag covers the frames between SetTrigger and the animator actually entering
		// fish_eat, so the count can't run before the clip starts.
		if(!mAnimationStarted)
		{
			if(mFish.FishAnimator.GetCurrentAnimatorStateInfo(0).IsName("fish_eat"))
			{
				mAnimationStarted = true;
			}
		}
		else
		{
			fish.currentlyEaten++;
			mFish.Eat();
			if (mFish.isHungry()){
				mFish.ChangeState(FishStates.Hungry);
			}
			else{
				mFish.ChangeState(FishStates.Happy);
			}
		}
	}
	
	public override void OnLeaveState(FishStates newState)
	{
		mFish.Vehicle.enabled = true;
		// Resetting here means a later entry into this state object waits for the clip again.
		mAnimationStarted = false;
		
	}
	
	public override void OnTouch()
	{
		base.OnTouch ();
	}
}
