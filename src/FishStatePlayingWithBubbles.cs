/*
 * Plays the bubble animation with the vehicle stopped. It returns to Swimming once the animator's
 * base layer has been in fish_play_with_bubbles and then reaches fish_iddle. Leaving turns the
 * vehicle back on and resets the flag.
 */
using UnityEngine;

public class FishStatePlayingWithBubbles : FishState
{
	bool mAnimationStarted = false;
	
	public FishStatePlayingWithBubbles(Fish fish)
	{
		mFish = fish;
	}
	
	public override void OnEnterState()
	{
		mFish.Vehicle.Stop();
		mFish.FishAnimator.SetTrigger("OnPlayWithBubbles");
	}
	
	public override void OnUpdateState()
	{
		// The two-step check keeps a fish that still shows fish_iddle just after the trigger from
		// leaving at once.
		if(!mAnimationStarted)
		{
			if(mFish.FishAnimator.GetCurrentAnimatorStateInfo(0).IsName("fish_play_with_bubbles"))
			{
				mAnimationStarted = true;
			}
		}
		else
		{
			if(mFish.FishAnimator.GetCurrentAnimatorStateInfo(0).IsName("fish_iddle"))
			{
				mFish.ChangeState(FishStates.Swimming);
			}
		}
	}
	
	public override void OnLeaveState(FishStates newState)
	{
		mFish.Vehicle.enabled = true;
		mAnimationStarted = false;
	}
	
	public override void OnTouch()
	{
		base.OnTouch ();
	}
}
