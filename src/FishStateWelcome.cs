/*
 * Plays the welcome animation, then switches to Idle once the animator has passed through
 * fish_welcome and returned to fish_iddle. Touches are ignored, and the vehicle is left as it is.
 */
using UnityEngine;

public class FishStateWelcome : FishState
{
	bool mAnimationStarted = false;
	public FishStateWelcome(Fish fish) 
	{
		mFish = fish;
	}
	
	public override void OnEnterState()
	{
		mFish.FishAnimator.SetTrigger("OnWelcome");
	}

	public override void OnUpdateState()
	{
		if(!mAnimationStarted)
		{
			if(mFish.FishAnimator.GetCurrentAnimatorStateInfo(0).IsName("fish_welcome"))
			{
				mAnimationStarted = true;
			}
		}
		else
		{
			if(mFish.FishAnimator.GetCurrentAnimatorStateInfo(0).IsName("fish_iddle"))
			{
				mFish.ChangeState(FishStates.Idle);
			}
		}
	}
	
	public override void OnLeaveState(FishStates newState)
	{
		// Resetting the flag makes a later entry wait for fish_welcome again.
		mAnimationStarted = false;
		
	}

	
	public override void OnTouch()
	{
		
	}

}
