/*
 * Plays the shared play animation with the vehicle stopped. It returns to Idle when the animator
 * goes from fish_play_with_other_fish back to fish_iddle, or after more than 5 seconds in the
 * state, whichever comes first.
 */
using UnityEngine;

public class FishStatePlayingWithAFriend : FishState
{

	bool mAnimationStarted = false;

    float timeEnteredState;
	
	public FishStatePlayingWithAFriend(Fish fish)
	{
		mFish = fish;
	}
	
	public override void OnEnterState()
	{
		mFish.Vehicle.Stop();
		mFish.FishAnimator.SetTrigger("OnPlayWithAFriend");

        timeEnteredState = Time.time;
	}
	
	public override void OnUpdateState()
	{
		if(!mAnimationStarted)
		{
			if(mFish.FishAnimator.GetCurrentAnimatorStateInfo(0).IsName("fish_play_with_other_fish"))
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

        // The 5-second limit is checked apart from the animation flags, so the state ends even if
        // the animator never reports those clips.
        if (Time.time - timeEnteredState > 5)
        {
            mFish.ChangeState(FishStates.Idle);
        }
	}
	
	/// <summary>
	/// Only the animation flag is reset here; timeEnteredState is set again on the next entry.
	/// </summary>
	public override void OnLeaveState(FishStates newState)
	{
		mAnimationStarted = false;
	}
	
	public override void OnTouch()
	{
		base.OnTouch ();
	}
}
