/*
 * Holds a fish still after another fish has picked it as a partner, turning it each update to face
 * its Friend while one is set.
 */
using UnityEngine;

public class FishStateWatingForAFriend : FishState
{

		public FishStateWatingForAFriend(Fish fish)
		{
			mFish = fish;
		}
		
		public override void OnEnterState() 
		{
			mFish.Vehicle.Stop();
		}
		public override void OnUpdateState()
		{
			if(mFish.Friend != null){
				mFish.transform.LookAt(mFish.Friend.transform.position);
			}
		}
		public override void OnTouch()
		{
			base.OnTouch ();
		}

}
