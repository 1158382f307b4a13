/*
 * Drives a hungry fish. Entry records Happy or Hungry as the main state from isHungry, starts the
 * hungry behaviour once and sends the fish from free spot to free spot, claiming each one and
 * releasing the last. Each update ends the hunger when the eaten count reaches the diet, or when
 * anything has been eaten in the tutorial. Otherwise it goes to ChasingFood while food is
 * available. Entry also queues tutorial message 1.
 */
using UnityEngine;
using UnitySteer.Behaviors;

public class FishStateHungry : FishState
{
	const float minIdleTime = 2.0f;
	const float maxIdleTime = 3.0f;
	
	float mIdleTime;
	float mEnteringTime;
	
	bool mIdle = true;
	
	/// <summary>
	/// This flag stays true across entries, so StartHungryState runs only on the first entry since
	/// this state last satiated the fish.
	/// </summary>
	bool hungry = false;
	bool sleeping = false;
	
	public FishStateHungry(Fish fish) 
	{
		mFish = fish;
	}
	
	public override void OnEnterState()
	{
		if(!mFish.isHungry()) {
			mFish.mainState = FishStates.Happy;
		}
		else {
			mFish.mainState = FishStates.Hungry;
		}
		if(!hungry)
		{
			hungry = true;
			mFish.StartHungryState();
		}
		mFish.steering.OnArrival += (Steering steering) => { OnReachedDestination(); };
		MovingState();
		TutorialMessageControler.Instance.AddMessage(1, fish.gameObject);
		TutorialMessageControler.Instance.StartTutorial();
		
	}
	
	void HungryState()
	{
		mIdle = true;
		mFish.EnableMovement();
		
		mFish.FishAnimator.SetBool("Hungry", true);
	}
	
	/// <summary>
	/// Clears the Hungry animator flag, then picks a free spot, steers there and moves the fish's
	/// claim from its old spot to the new one. With no free spot, the target and the claim stay as
	/// they were.
	/// </summary>
	void MovingState()
	{
		mIdle = false;
		mFish.FishAnimator.SetBool("Hungry", false);
		Spot spot = SpotController.Instance.GetFreeSpot();
		
		if(spot == null)
		{
			return;
		}
		
		mFish.steering.TargetPoint = spot.transform.position;
		
		if(mFish.CurrentSpot != null)
		{
			SpotController.Instance.SetSpotFree(mFish.CurrentSpot);
			mFish.CurrentSpot = null;
		}
		
		mFish.CurrentSpot = spot;
		
		spot.SetOcuppied(mFish);
	}
	
	/// <summary>
	/// Each arrival picks the next spot at once, so the fish keeps roaming between free spots while
	/// it is in this state.
	/// </summary>
	void OnReachedDestination()
	{
		MovingState();
		mEnteringTime = Time.time;
		mIdleTime = Random.Range(minIdleTime,maxIdleTime);
	}
	
	public override void OnUpdateState()
	{
		// For example, with a diet of 3, the third item eaten resets the count to 0, marks the
		// fish satiated and sends it to Happy. In the tutorial, one item is enough.
		if(mFish.currentlyEaten == fish.diet || (mFish.currentlyEaten > 0 && mFish.inTutorial )){
			hungry = false;
			mFish.currentlyEaten = 0;
			mFish.SetSatiated();
			mFish.ChangeState(FishStates.Happy);
		}
		else if(mFish.currentlyEaten < fish.diet)
		{
			if(Tank.Instance != null && Tank.Instance.IsFoodAvailable())
			{
				mFish.ChangeState(FishStates.ChasingFood);
			}
		}
		
		base.OnUpdateState ();
	}
	
	public override void OnLeaveState (FishStates newState)
	{
		mFish.steering.OnArrival  = (Steering a) => {};
		mFish.EnableMovement();
		
		// Moving to ChasingFood or Sick leaves the hungry behaviour and the Hungry flag in place.
		// Any other next state stops the hungry behaviour and starts the happy one.
		if(newState != FishStates.ChasingFood && newState != FishStates.Sick)
		{
			mFish.StopHungryState();
			mFish.StartHappyState();
			mFish.FishAnimator.SetBool("Hungry", false);
		}
	}
}
