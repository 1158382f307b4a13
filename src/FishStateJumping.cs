/*
 * Plays the jump-out-of-tank animation with the vehicle stopped, then returns to Swimming once the
 * animator's base layer is back in fish_iddle. A ceiling trigger during the jump plays a splash at
 * the fish's position.
 */
using UnityEngine;

public class FishStateJumping : FishState
{
	bool mAnimationStarted = false;
	
	public FishStateJumping(Fish fish)
	{
		mFish = fish;
	}
	
	public override void OnEnterState()
	{
		mFish.Vehicle.Stop();
		mFish.FishAnimator.SetTrigger("OnJump");
	}
	
	public override void OnUpdateState()
	{
		// Waiting for fish_jumping_out_of_tank first stops the fish_iddle check from passing in
		// the frames before the triggered transition begins.
		if(!mAnimationStarted)
		{
			if(mFish.FishAnimator.GetCurrentAnimatorStateInfo(0).IsName("fish_jumping_out_of_tank"))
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
		// Turning the vehicle back on when leaving lets steering move the fish again.
		mFish.Vehicle.enabled = true;
		mAnimationStarted = false;
	}
	
	public override void OnTouch()
	{
		base.OnTouch ();
	}
	public override void OnCeilingTrigger()
	{
		Debug.Log("Ceiling");
		Tank.Instance.PlaySplashAnimation(mFish.transform.position);
	}
}
