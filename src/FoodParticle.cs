/*
 * Food piece in the tank. It exposes a chased flag and an active flag. An active particle that
 * falls below y = -25 removes itself through Tank as if a fish had eaten it.
 */
using UnityEngine;

public class FoodParticle : MonoBehaviour
{
	private bool mIsChased;
	private bool mIsActive;
	
	public bool IsChased {
		get { return mIsChased; }
	}
	
	public bool IsActive {
		get { return mIsActive; }
		set { mIsActive = value; }
	}

	void Update ()
	{
		if (mIsActive) {
			// Only active particles are removed this way, so inactive ones can sit below the
			// threshold.
			if (this.transform.position.y < -25f) {
				AteByFish ();				
			}
		}
	}

	public void AteByFish ()
	{
		Tank.Instance.RemoveParticle (this);
	}

	public void Chase ()
	{
		// Nothing in this class clears the chased flag once it is set.
		mIsChased = true;
	}
}
