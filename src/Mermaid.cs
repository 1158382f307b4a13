/*
 * Emits a bubble burst every random 10 to 20 seconds, but only while the game is in the fish tank
 * state, and stops each burst three seconds later through a delayed call.
 */
using System;
using UnityEngine;

public class Mermaid : Decorative {
	public BubbleEmitter bubbleParticle;

	private float mLastTimeParticleWasPlayed;
	private float mMinTimeToPlayParticle = 10;
	private float mMaxTimeToPlayParticle = 20;
	private float mTimeToPlayParticle = 100;

	void Start() {
		mLastTimeParticleWasPlayed = Time.time;
		mTimeToPlayParticle = UnityEngine.Random.Range(mMinTimeToPlayParticle, mMaxTimeToPlayParticle);
	}

	public override void Update() {
		if(UiController.Instance.State == GameState.FishTank) {
			// Time.time keeps running in other states, so a burst fires at once on returning to
			// the tank if the interval has already passed.
			if(Time.time - mLastTimeParticleWasPlayed > mTimeToPlayParticle) {
				bubbleParticle.Emit();
				Invoke("StopBubbleEmitter", 3f);
				mTimeToPlayParticle = UnityEngine.Random.Range(mMinTimeToPlayParticle, mMaxTimeToPlayParticle);
				mLastTimeParticleWasPlayed = Time.time;
			}
		}
		// The shared decorative update runs every frame, whatever the state.
		base.Update();
	}

	public void StopBubbleEmitter() {
		bubbleParticle.StopEmitting();
	}
}
