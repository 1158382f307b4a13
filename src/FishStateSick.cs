/*
 * Handles a sick fish. Entry records Sick, caps the vehicle's top speed at 2.5, starts the sick
 * effects and animation, tints the material green, queues tutorial message 7 and sends the fish
 * roaming between free spots, claiming each one. Leaving clears the arrival handler and the sick
 * graphics, and unless the next state is Dead, restores speed 5, the white colour and the happy
 * behaviour.
 */
using UnityEngine;
using UnitySteer.Behaviors;

public class FishStateSick : FishState
{
	bool sleeping = false;
	
	public FishStateSick(Fish fish) 
	{
		mFish = fish;
	}
	
	public override void OnEnterState()
	{
		mFish.mainState = FishStates.Sick;
		
		mFish.Vehicle.Stop();
		
		
		mFish.steering.OnArrival += (Steering steering) => { OnReachedDestination(); };
		// OnLeaveState sets a fixed 5 back rather than a saved value, so these two numbers go
		// together.
		mFish.Vehicle.MaxSpeed = 2.5f;
		mFish.StartSickState();
		mFish.FishAnimator.SetBool("Sick", true);
		MovingState();
		mFish.material.SetColor("_Color", Color.green);
		
		TutorialMessageControler.Instance.AddMessage(7, mFish.gameObject);
		TutorialMessageControler.Instance.StartTutorial();
	}
	
	public override void OnLeaveState (FishStates newState)
	{
		mFish.steering.OnArrival  = (Steering a) => {};
		mFish.EnableMovement();
		
		mFish.DestroySickGFX();
		// On the way to Dead, the Sick flag and green tint stay; Dead's entry then paints the
		// material black.
		if (newState != FishStates.Dead) {
			mFish.StopSickState();
			mFish.StartHappyState();
			mFish.FishAnimator.SetBool("Sick", false);
			mFish.material.SetColor("_Color", Color.white);
			mFish.Vehicle.MaxSpeed = 5f;
		}
	}
	
	/// <summary>
	/// Picks a free spot, steers there and moves the fish's claim from its old spot to the new one.
	/// With no free spot, nothing changes.
	/// </summary>
	void MovingState()
	{
		Spot spot = SpotController.Instance.GetFreeSpot();

		if (spot == null)
		{
			return;
		}
		
		mFish.steering.TargetPoint = spot.transform.position;

		if (mFish.CurrentSpot != null)
		{
			SpotController.Instance.SetSpotFree(mFish.CurrentSpot);
			mFish.CurrentSpot = null;
		}
		
		mFish.CurrentSpot = spot;
		
		spot.SetOcuppied(mFish);
	}

	void OnReachedDestination()
	{
		MovingState();
	}

	/// <summary>
	/// The sleeping flag remembers the last seen GetIsAwake result, so EnableMovement runs once per
	/// wake-up instead of every frame.
	/// </summary>
	public override void OnUpdateState() {
	    if (mFish.GetIsAwake()) {
	        if (sleeping) {
	            sleeping = false;
	            mFish.EnableMovement();
	        }
        } else {
            if (!sleeping) {
                sleeping = true;
            }
        }
	}
}
