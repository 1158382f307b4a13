/*
 * Lets the user pick up a fish in tank-edit mode. Entry releases any spot the fish holds, stops
 * and disables its vehicle, marks it editable, moves it to the DraggableItem layer and switches
 * the UI to FishTankEditable. Leaving undoes the editable flag, the vehicle and the layer change.
 */
using UnityEngine;

public class FishStateDragged : FishState
{
	public FishStateDragged(Fish fish)
	{
		mFish = fish;
	}
	
	public override void OnEnterState()
	{
		if(mFish.CurrentSpot != null)
		{
			// The spot goes back to the controller before the reference is cleared, so other fish
			// can take it.
			SpotController.Instance.SetSpotFree(mFish.CurrentSpot);
			mFish.CurrentSpot = null;
		}
		
		mFish.IsEditable = true;
		mFish.Vehicle.Stop();
		mFish.Vehicle.enabled = false;

        Utils.SetLayerRecursively(mFish.gameObject, "DraggableItem");
        
        UiController.Instance.ChangeState(GameState.FishTankEditable);
	}
	
	public override void OnUpdateState()
	{
		
	}
	
	public override void OnLeaveState (FishStates newState)
	{
		mFish.IsEditable = false;
		
		mFish.Vehicle.enabled = true;

        Utils.SetLayerRecursively(mFish.gameObject, "Default");
	}
	
	public override void OnTouch ()
	{
		
	}
}
