/*
 * Puts a fish into its dead state. On entry it records Dead as the main state, turns off the
 * vehicle, sets the animator's Dead flag, paints the material black, starts a rising coroutine on
 * the fish and sends a FishDied event. Each update re-centres the sphere collider on a child
 * joint's height, and a touch destroys the fish.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FishStateDead : FishState
{
	public FishStateDead(Fish fish) 
	{
		mFish = fish;
	}
	
	public override void OnEnterState()
	{
		mFish.mainState = FishStates.Dead;
		
		mFish.Vehicle.enabled = false;
		
		mFish.FishAnimator.SetBool("Dead", true);
		mFish.material.SetColor("_Color", Color.black);

		mFish.StartCoroutine(DeathAnimation());

		string eventName = "FishDied";

        Dictionary<string, object> properties = new Dictionary<string, object>();
        properties.Add("fish", mFish.name);
        properties.Add("fish_id", mFish.id);
		Mixpanel.SendEvent(eventName, properties);
	}
	
	public override void OnUpdateState()
	{
		// Follows the joint's local height so the touch collider stays on the animated body.
		mFish.GetComponent<SphereCollider>().center = 
			new Vector3(0f,mFish.transform.GetChild(0).Find("joint1").localPosition.y,0.5f);
	}
	
	public override void OnTouch()
	{
		Debug.Log("on touch");
		mFish.DestroyObject();		
	}

	IEnumerator DeathAnimation()
	{
		// After a three-second pause, the fish moves 0.1 units along its own up axis every 0.05
		// seconds until its world y reaches 35. With that axis pointing up, a start at y 5 takes
		// 300 steps, about 15 seconds.
		yield return new WaitForSeconds(3);
		while(mFish.transform.position.y < 35)
		{
			yield return new WaitForSeconds(0.05f);
			mFish.transform.Translate(0, 0.1f, 0);
		}
	}

}
