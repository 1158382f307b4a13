/*
 * Steers the fish toward the nearest food particle. It switches to Eating once the fish is within
 * 3 units and falls back to Hungry when no food remains. A hungry fish chases 25% faster.
 */
using UnityEngine;
using UnitySteer.Behaviors;

public class FishStateChasingFood : FishState
{
    private FoodParticle mFoodParticle;

    public FishStateChasingFood(Fish fish)
    {
        mFish = fish;
    }

    public override void OnEnterState()
    {
        mFish.EnableMovement();
        if(mFish.isHungry())
        {
            // The boost multiplies the speed that EnableMovement just set.
            mFish.Vehicle.MaxSpeed *= 1.25f;
        }
    }

    public override void OnUpdateState()
    {
        // The particle is looked up once and then kept. Later frames only check the distance and
        // update the steering target. A destroyed particle compares equal to null, which leads
        // back here or to Hungry.
        if(mFoodParticle == null)
        {           
            if(!Tank.Instance.IsFoodAvailable())           
            {
                mFish.ChangeState(FishStates.Hungry);
            }
            else
            {
                mFoodParticle = Tank.Instance.GetNearestFoodParticle(mFish.transform.position);

                if (mFoodParticle == null)
                {
                    mFish.ChangeState(FishStates.Hungry);
                }
                else
                {
                    mFoodParticle.Chase();
                }
            }           
        }
        else
        {
            if(Vector3.Distance(mFish.transform.position, mFoodParticle.transform.position) < 3)
            {
                mFoodParticle.AteByFish();
                mFish.ChangeState(FishStates.Eating);
            }

            // SetTarget still runs in the same frame, even after the switch to Eating.
            SetTarget();
        }
    }

    public override void OnLeaveState(FishStates newState)
    {
        // Clears the arrival callback and calls EnableMovement again, which restores the day or
        // night speed and removes the 1.25 boost.
        mFish.steering.OnArrival = delegate (Steering a) { };
        mFish.EnableMovement();
    }

    public override void OnTouch()
    {
        base.OnTouch();
    }

    public void SetTarget()
    {
        if (mFoodParticle == null)
        {
            mFish.ChangeState(FishStates.Hungry);
        }
        else
        {
            mFish.steering.TargetPoint = mFoodParticle.transform.position;
        }
    }

    private void OnReachedDestination()
    {
        
    }
}
