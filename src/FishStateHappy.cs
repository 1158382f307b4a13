/*
 * Marks the fish Happy. Entry sets the main state, whitens the material, starts the happy
 * behaviour and switches straight on to Idle. It also sets the first_fish preference while the
 * fish is in the tutorial.
 */
using UnityEngine;

public class FishStateHappy : FishState
{
	public FishStateHappy(Fish fish) 
	{
		mFish = fish;
	}
	
	public override void OnEnterState()
	{
		mFish.mainState = FishStates.Happy;
		mFish.material.SetColor("_Color", Color.white);
		mFish.StartHappyState();
		mFish.ChangeState(FishStates.Idle);
        

		if(mFish.inTutorial)
			{
			PlayerPrefs.SetInt("first_fish", 1);
		}
	}
}
