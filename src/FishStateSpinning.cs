/*
 * Holds a fish for one second, then fires the spin animation and returns to Swimming once the
 * animator has spun and is back in fish_iddle. During that first second, a drag in normal play can
 * still send the fish to FollowingTheFinger. In tank-edit mode, a drag moves it to Dragged at any
 * time.
 */
using UnityEngine;

public class FishStateSpinning : FishState
{
	const float mTimeToWait = 1.0f;
	
	float mEnteringTime;
	
	bool mCanFollowTheFinger = true;
	
	bool mAnimationStarted = false;
	
	public FishStateSpinning(Fish fish)
	{
		mFish = fish;
	}
	
	public override void OnEnterState()
	{
		mFish.Vehicle.Stop();
		mEnteringTime = Time.time;
		mCanFollowTheFinger = true;
	}
	
	public override void OnUpdateState()
	{
		
		// mCanFollowTheFinger also makes OnSpinning fire only once. After more than 1 second it
		// turns false, which also closes the drag window.
		if(mCanFollowTheFinger && Time.time - mEnteringTime > mTimeToWait)
		{
			mCanFollowTheFinger = false;
			mFish.FishAnimator.SetTrigger("OnSpinning");
		}
		
		
		// This check runs every update from entry, even before the trigger fires. Waiting for
		// fish_spinning keeps an idle clip from before the spin from ending the state.
		if(!mAnimationStarted)
		{
			if(mFish.FishAnimator.GetCurrentAnimatorStateInfo(0).IsName("fish_spinning"))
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
		// mCanFollowTheFinger is reset on entry, so only the animation flag needs resetting here.
		mAnimationStarted = false;
	}
	
	public override void OnTouch()
	{
		base.OnTouch ();
	}
	
	public override void OnDragFish()
	{
		if(UiController.Instance.State == GameState.Normal)
		{
			if(mCanFollowTheFinger)
			{
			mFish.ChangeState(FishStates.FollowingTheFinger);
			}
		}
		else if(UiController.Instance.State == GameState.FishTankEditable)
		{
			mFish.ChangeState(FishStates.Dragged);
		}
	}
}
