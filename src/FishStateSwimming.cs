/*
 * Main roaming state. Entry and most arrivals pick a random destination: usually a free ordinary
 * spot, sometimes a hidden spot's entrance, moving the fish's claim from its old spot to the new
 * one. Updates start a 2 to 4 second countdown to ChasingFood when food appears and re-pick if the
 * claimed spot becomes inactive. Holding the mouse button for 2 to 7 seconds switches to
 * FollowingTheFinger. Arriving at a hidden entrance leads to SwimmingToHiddenSpot; otherwise the
 * fish may idle, look for a friend or keep swimming. Bubble, ceiling and drag events each branch
 * to their own state.
 */
using UnityEngine;
using UnitySteer.Behaviors;

public class FishStateSwimming : FishState
{	
	
	bool mSwimmingToAHiddenSpot;
	bool mIsNearToDestination;

	/// <summary>
	/// A value of -1 means no countdown is running. It is reset on entry, so food seen on an
	/// earlier visit does not carry over.
	/// </summary>
	float timeToEat = -1;
    /// <summary>
    /// float.MaxValue means no press is being timed, which keeps the check below false.
    /// </summary>
    float longTouchTime = float.MaxValue;
	
	public FishStateSwimming(Fish fish) 
	{
		mFish = fish;
	}
	
	public override void OnEnterState()
	{
		timeToEat = -1;
        longTouchTime = float.MaxValue;
		mIsNearToDestination = false;
		
		mFish.EnableMovement();
		
		mFish.steering.OnArrival += (Steering steering) => { OnReachedDestination(); };
		FindNewTarget();
	}
	
	public override void OnUpdateState()
	{
		Tank tank = Tank.Instance;
		if(tank != null && tank.IsFoodAvailable())
		{
			if (timeToEat == -1)
			{
				// Integer Random.Range excludes the maximum, so the delay is 2, 3 or 4 seconds.
				// For example, food first seen at 10.0 with a draw of 3 sends the fish after it on
				// the first update past 13.0.
				timeToEat = Time.time + Random.Range(2,5);
			}
			else if (Time.time > timeToEat)
			{
				mFish.ChangeState(FishStates.ChasingFood);
			}
		}
		
		
		// Si el punto de destino ya no esta libre bucasmos uno nuevo
		if(mFish.CurrentSpot != null)
		{
			if(mFish.CurrentSpot.IsInactive)
			{
				FindNewTarget();
			}
		}
		
		
		// Controlamos si estamos cerca del lugar escondido
		if(mSwimmingToAHiddenSpot)
		{
			if(!mIsNearToDestination)
			{
				// Within 10 units of the hidden entrance this flag is set; entry and FindNewTarget
				// clear it again.
				if(Vector3.Distance(mFish.transform.position, mFish.steering.TargetPoint) < 10)
				{
					mIsNearToDestination = true;
				}
			}
		}

        if (Input.GetMouseButtonDown(0))
        {
            // A press sets a deadline 2 to 7 seconds ahead, since the integer range excludes 8.
            // Releasing before then cancels it, so only a held press reaches FollowingTheFinger.
            longTouchTime = Time.time + Random.Range(2,8);
        }
        if (Input.GetMouseButtonUp(0))
        {
            longTouchTime = float.MaxValue;
        }

        if (Time.time - longTouchTime > 0)
        {
            mFish.ChangeState(FishStates.FollowingTheFinger);
        }
		
		base.OnUpdateState();
	}
	
	public override void OnLeaveState (FishStates newState)
	{
		mFish.steering.OnArrival = (Steering a) => {};
		mFish.SlowMovement();
	}
	
	public override void OnTouch()
	{
		
		base.OnTouch();

	}
	
	void OnReachedDestination()
	{
		if(mSwimmingToAHiddenSpot)
		{
			mFish.ChangeState(FishStates.SwimmingToHiddenSpot);
		}
		else
		{
			// r runs from 0 to 9. Values 0 and 1 (20%) go to Idle, 9 (10%) goes to FindingAFriend,
			// and 2 to 8 (70%) pick a new spot.
			int r = Random.Range(0,10);
			
			if(r<2)
			{
				mFish.ChangeState(FishStates.Idle);
			}
			else if(r > 8)
			{
				mFish.ChangeState(FishStates.FindingAFriend);
			}
			else
			{
				FindNewTarget();
			}
		}
	}
	
	void FindNewTarget()
	{
		// Only when r is 0 or 1, two draws in ten, is a hidden spot requested. If none is free,
		// the fish falls back to an ordinary spot.
		int r = Random.Range(0,10);
		
		Spot spot;
		
		Spot hiddenSpot = null; 
		
		if(r < 2)
		{
			hiddenSpot = SpotController.Instance.GetFreeHiddenSpot();
		}
		
		if(hiddenSpot != null)
		{
			spot = hiddenSpot;
			mSwimmingToAHiddenSpot = true;
		}
		else
		{
			spot = SpotController.Instance.GetFreeSpot();
			
			// With no free ordinary spot, the method returns before changing the target, the claim
			// or mSwimmingToAHiddenSpot, so the fish keeps its previous ones.
			if(spot == null)
			{
				return;
			}
			mSwimmingToAHiddenSpot = false;
		}

		if(!mSwimmingToAHiddenSpot)
		{
			mFish.steering.TargetPoint = spot.transform.position;
		}
		else
		{
			// Hidden spots are approached at their Entrance child; SwimmingToHiddenSpot then
			// steers to the spot itself.
			mFish.steering.TargetPoint = spot.transform.FindChild("Entrance").position;
		}
		
		mFish.EnableMovement();
		
		mIsNearToDestination = false;
		
		if(mFish.CurrentSpot != null)
		{
			// The old spot's kind is told apart by its GameObject name containing "Hidden", which
			// chooses the release call that frees it.
			if(mFish.CurrentSpot.gameObject.name.Contains("Hidden"))
			{
				SpotController.Instance.SetHiddenSpotFree(mFish.CurrentSpot);
			}
			else
			{
				SpotController.Instance.SetSpotFree(mFish.CurrentSpot);
			}
			
			mFish.CurrentSpot = null;
		}; 

		// The new spot is claimed only after the old one has been released.
		mFish.CurrentSpot = spot;
		
		spot.SetOcuppied(mFish);
	}

	public override void OnBubbleTrigger() {
		mFish.ChangeState(FishStates.PlayingWithBubbles);
	}
	public override void OnCeilingTrigger() {
		mFish.ChangeState(FishStates.Jumping);
	}

	public override void OnDragFish() {
		if(UiController.Instance.State == GameState.Normal) {
			mFish.ChangeState(FishStates.FollowingTheFinger);

		} else if(UiController.Instance.State == GameState.FishTankEditable) {
			mFish.ChangeState(FishStates.Dragged);
		}
	}
}
