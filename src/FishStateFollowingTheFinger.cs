/*
 * Makes a fish chase the user's touch. Entry builds an invisible 10 by 12 upright box collider at
 * height 18 and the fish's depth, tagged FingerReference. It scales the vehicle's force and speed
 * by a random factor and aims steering at the touch ray's hit on that box. A new touch or an
 * arrival re-aims the fish, and a touch that ends returns it to Swimming. Leaving divides the
 * speed change back out and destroys the box.
 */
using UnityEngine;
using UnitySteer.Behaviors;

public class FishStateFollowingTheFinger : FishState 
{	
	GameObject mReference;
	public FishStateFollowingTheFinger(Fish fish)
	{
		mFish = fish;
	}
	
	public override void OnEnterState()
	{
		mReference = GameObject.CreatePrimitive(PrimitiveType.Cube);
		mReference.transform.localScale = new Vector3(10,1,12);
		mReference.transform.position = new Vector3(0,18,mFish.transform.position.z);
		// The 270-degree turn about x stands the one-unit-thick box upright, so it faces along z
		// at the fish's depth.
		mReference.transform.Rotate(new Vector3(1,0,0),270);
		mReference.AddComponent<BoxCollider>();
		mReference.tag = "FingerReference";
		mReference.GetComponent<Renderer>().enabled = false;
		
		mFish.EnableMovement();
		
		// Random.Range with int arguments excludes the maximum, so the multiplier is 1 or 2.
		// OnLeaveState divides the same value back out.
		speedMultiplier = Random.Range(1,3);
		mFish.Vehicle.MaxForce *= speedMultiplier;
		mFish.Vehicle.MaxSpeed *= speedMultiplier;
		
		mFish.steering.OnArrival += (Steering steering) => { OnReachedDestination(); };
		
		
		SetTarget();
		
	}
	
	float speedMultiplier;
	
	Vector2 touchPosition;
	
	public override void OnUpdateState()
	{
		
		
		// A touch that begins re-aims the fish, while the Ended check below hands it back to
		// Swimming.
		if(Input.touchCount>0){if(Input.GetTouch(0).phase == TouchPhase.Began){
			SetTarget();
		}}
		
		
		
		if(Input.touchCount>0){if(Input.GetTouch(0).phase == TouchPhase.Ended){
			mFish.ChangeState(FishStates.Swimming);
		}}
		
		
		
	}
	
	public override void OnLeaveState (FishStates newState)
	{
		mFish.Vehicle.MaxForce /= speedMultiplier;
		mFish.Vehicle.MaxSpeed /= speedMultiplier;
		
		mFish.steering.OnArrival  = (Steering a) => {};
		mFish.EnableMovement();
		
		
		// Each entry creates its own box, and this removes it.
		Object.Destroy(mReference);
		
		
	}
	
	public override void OnTouch ()
	{
	}
	
	/// <summary>
	/// Casts a 200-unit ray from the main camera through the first touch and uses the first
	/// FingerReference hit in the returned array as the steering target. With no touch, or no such
	/// hit, the previous target stays.
	/// </summary>
	public void SetTarget()
	{
		if(Input.touchCount>0){
			
			RaycastHit[] hits;
			Ray ray = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);
			
			hits = Physics.RaycastAll (ray.origin, ray.direction, 200);
			
			foreach (RaycastHit hit in hits) {
				
				if (hit.collider.gameObject.tag == "FingerReference"){
					mFish.steering.TargetPoint = hit.point;
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Re-aiming on each arrival keeps the fish moving toward wherever the finger is now.
	/// </summary>
	void OnReachedDestination()
	{
		SetTarget();
	}
}
