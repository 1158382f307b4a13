/*
 * Drops food particles one at a time while emitting. Each drop spends one unit of saved food and
 * happens only while the emitter is above an object tagged "TankReference". Every particle is
 * registered with the Tank, pushed down with a random sideways force, and followed by a random
 * wait before the next drop.
 */
using UnityEngine;
using System.Collections;

public class FoodEmitter : MonoBehaviour
{
	public float distanceMultiplier;
	public float timeMultiplier;
	public float frequency;
	public Vector2 minMaxZForce;
	public Vector2 minMaxXForce;
	public int minParticlesPerTime;
	public int maxParticlesPerTime;	
	public Vector2 minMaxTimeToWaitBeforeCreateParticles;

	public GameObject mParticleReference;

	private float mTimeToWaitBeforeCreateParticles;

	private bool mIsEmitting;

	/// <summary>
	/// The flag guard keeps repeated Emit calls from starting a second coroutine.
	/// </summary>
	public void Emit ()
	{
		if (!mIsEmitting) {
			mIsEmitting = true;						
			// Started by name so that StopCoroutine("CreateParticles") in StopEmitting can find
			// and stop it.
			StartCoroutine ("CreateParticles");
		}
	}

	IEnumerator CreateParticles ()
	{
		while (mIsEmitting) {
			// With no food, or not over the tank, it yields one frame and checks again. The loop
			// keeps polling until emission stops.
			if (SaveLoad.gameData.foodAmount > 0 && OverTankReference()) {
				// Food is deducted before instantiation, so a unit is spent even if the particle
				// cannot be created or registered.
				SaveLoad.gameData.SetFood (-1);
				float directionX = Random.Range (minMaxXForce.x, minMaxXForce.y);
				float directionZ = Random.Range (minMaxZForce.x, minMaxZForce.y);
				GameObject particleGo = Instantiate (mParticleReference, transform.position, mParticleReference.transform.rotation) as GameObject;
				if (particleGo != null) {
					FoodParticle fParticle = particleGo.GetComponent<FoodParticle> ();
					if (Tank.Instance != null && fParticle != null) {
						Tank.Instance.AddFoodParticle (fParticle);
						// The downward component is fixed at -1. Only X and Z are randomized
						// within their configured ranges.
						particleGo.GetComponent<Rigidbody> ().AddForce (new Vector3 (directionX, -1f, directionZ));
					} else {
						Debug.Log ("tank of fparticle was null");
					}
				} else {
					Debug.Log ("particleGo was null");
				}
				// For example, a range of (0.2, 0.6) spaces drops between 0.2 and 0.6 seconds
				// apart.
				mTimeToWaitBeforeCreateParticles = Random.Range (minMaxTimeToWaitBeforeCreateParticles.x, minMaxTimeToWaitBeforeCreateParticles.y);
				yield return new WaitForSeconds (mTimeToWaitBeforeCreateParticles);
			} else {
				yield return null;
			}
		}
	}

	public bool OverTankReference(){
		bool res = false;
		// Casts up to 50 units along the emitter's backward direction and collects every hit. The
		// result is true if any hit collider is tagged "TankReference".
		RaycastHit[] hits = Physics.RaycastAll(transform.position,transform.forward*-1f,50f);
		for(int i =0; i < hits.Length; i++){
			if(hits[i].collider.tag == "TankReference"){
				res = true;
			}
		}
		return res;
	}

	public void StopEmitting ()
	{
		mIsEmitting = false;
		StopCoroutine ("CreateParticles");
	}
}
