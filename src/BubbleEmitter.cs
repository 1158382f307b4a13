/*
 * Spawns batches of bubbles with a random sideways push and a fixed upward force, up to a cap, and
 * tracks them in a list that each bubble leaves through RemoveParticle. Emit starts spawning, or
 * if spawning is already running, it enlarges bubbles and cancels a pending stop. StopEmitting
 * halts spawning and keeps growing sizes every frame until, half a second later, Stop restores the
 * sizes saved in Start.
 */
using UnityEngine;
using System.Collections.Generic;

public class BubbleEmitter : MonoBehaviour {
	public float duration;
	public float force;
	public float startSize;
	public float maxSize;
	public Vector2 minMaxZForce;
	public Vector2 minMaxXForce;
	
	public int minParticlesPerTime;
	public int maxParticlesPerTime;
	
	public Vector2 minMaxTimeToWaitBeforeCreateParticles;
	public int maxParticles;
	
	List<BubbleParticle> mParticles = new List<BubbleParticle>();
	
	public GameObject mParticleReference;
	
	float mLastTimeAParticleWasInstantiated;
	float mTimeToWaitBeforeCreateParticles;
	
	bool mIsEmitting;
	bool mIsStopTriggered;
	/// <summary>
	/// Original sizes are cached in Start so that Stop can undo the growth added by
	/// IncreaseBubbleSize.
	/// </summary>
	float mMaxSize;
	float mStartSize;
	
	void Start() {
		mMaxSize = maxSize;
		mStartSize = startSize;
	}
	
	public void Emit() {
		if (!mIsEmitting) {
			CreateParticles();
			mIsEmitting = true;
			mIsStopTriggered = false;
			CancelInvoke();
		} else {
			IncreaseBubbleSize();
			mIsStopTriggered = false;
			CancelInvoke();
		}
	}
	
	public void CreateParticles() {
		// Integer Random.Range excludes the maximum, so a minimum of 2 and a maximum of 5 give 2
		// to 4 bubbles.
		int particlesToCreateCount = Random.Range(minParticlesPerTime, maxParticlesPerTime);
		
		for(int i = 0; i < particlesToCreateCount; i++) {
			// The cap is checked per bubble, so a batch can be cut short, and the early return
			// leaves the wait timer below unchanged.
			if (mParticles.Count >= maxParticles) return;
		
			float xForce = Random.Range(minMaxXForce.x, minMaxXForce.y);
			float zForce = Random.Range(minMaxZForce.x, minMaxZForce.y);
		
			GameObject particle = Instantiate(mParticleReference, transform.position, transform.rotation) as GameObject;
		
			BubbleParticle particleScript = particle.GetComponent<BubbleParticle>();
			particleScript.SetSize(startSize);
			
			// Set before the bubble's first Update, which reads the emitter's maxSize.
			particleScript.Emitter = this;
			
			particle.GetComponent<Rigidbody>().AddForce(new Vector3(xForce, force, zForce));
		
			mParticles.Add(particleScript);
		}	
		
		mLastTimeAParticleWasInstantiated = Time.time;
		mTimeToWaitBeforeCreateParticles = Random.Range(minMaxTimeToWaitBeforeCreateParticles.x, minMaxTimeToWaitBeforeCreateParticles.y);
	}
	
	void Update() {
		if (mIsEmitting) {
			if (mParticles.Count >= maxParticles) mIsEmitting = false;
		
			// Spawns the next batch after a random wait; for example, a last batch at 3.0 s with a
			// 1.2 s wait spawns again after 4.2 s.
			if (Time.time - mLastTimeAParticleWasInstantiated > mTimeToWaitBeforeCreateParticles)
				CreateParticles();
		} else if (mIsStopTriggered) {
			IncreaseBubbleSize();
		}
	}
	
	public void RemoveParticle(BubbleParticle particle) {		
		mParticles.Remove(particle);
		
		Destroy(particle.gameObject);
	}
	
	public void StopEmitting() {
		if (!mIsStopTriggered && mIsEmitting) {
			mIsEmitting = false;
			Invoke("Stop", 0.5f);
			mIsStopTriggered = true;
		}
	}
	
	void IncreaseBubbleSize() {
		maxSize += 0.015f;
		startSize += 0.015f;
	}
	
	void Stop() {
		mIsEmitting = false;
		mIsStopTriggered = false;
		maxSize = mMaxSize;
		startSize = mStartSize;
	}
}
