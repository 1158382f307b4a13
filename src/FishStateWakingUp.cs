/*
 * A waking-up state whose entry changes nothing about the fish.
 */
using UnityEngine;
using UnitySteer.Behaviors;

public class FishStateWakingUp : FishState
{
	public FishStateWakingUp(Fish fish) 
	{
		mFish = fish;
	}
	
	public override void OnEnterState()
	{
		
	}
}
