/*
 * Default behaviour shared by every fish state. While a state is current, Fish binds these virtual
 * methods to its events, so each body here runs unless a subclass overrides it.
 */
using UnityEngine;

public class FishState {

	protected Fish fish;

    public Fish mFish
    {
        get
        {
            return fish;
        }

        set
        {
            fish = value;
        }
    }

	public virtual void OnEnterState()
    {
	}

	public virtual void OnUpdateState()
    {
        // Stops the vehicle in editable mode and lets it move again otherwise. CanMove is checked
        // first, so it is written only when it changes.
        if(UiController.Instance.State == GameState.FishTankEditable)
        {
            if(mFish.Vehicle.CanMove)
            {
                mFish.Vehicle.CanMove = false;
            }
        }
        else if(!mFish.Vehicle.CanMove)
        {
            mFish.Vehicle.CanMove = true;
        }
    }

	public virtual void OnLeaveState(FishStates newState)
    {
	}

	public virtual void OnTouch()
    {
        if(UiController.Instance.State != GameState.FishTankEditable)
        {
            // Shows the fish's state and need percentage, except in editable mode.
            FishStateUI.Instance.ShowState(mFish.gameObject, mFish.mainState, mFish.GetPercentage());
        }
    }

    public virtual void OnBubbleTrigger()
    {
    }

    public virtual void OnCeilingTrigger()
    {
    }

    public virtual void OnDragFish()
    {
    }
}
