/*
 * While the game is in the fish-tank state and CanPlayBubbles is set, the chest emits bubbles for
 * one second and fires its animator trigger. This happens again after each random 10 to 20 second
 * wait, and the base decorative update still runs every frame.
 */
using System;
using UnityEngine;

public class Chest : Decorative {
	public BubbleEmitter bubbleParticle;

	public bool CanPlayBubbles = true;

	private Animator mAnimatorController;
	private float mLastTimeParticleWasPlayed;
	private float mMinTimeToPlayParticle = 10;
	private float mMaxTimeToPlayParticle = 20;
	private float mTimeToPlayParticle = 100;
	
	void Start() {
		mLastTimeParticleWasPlayed = Time.time;
		mAnimatorController = GetComponent<Animator>();
		// Replaces the field's starting value of 100, so the first burst comes 10 to 20 seconds
		// after the chest starts.
		mTimeToPlayParticle = UnityEngine.Random.Range(mMinTimeToPlayParticle, mMaxTimeToPlayParticle);
	}
	
	public override void Update() {
		if(UiController.Instance.State == GameState.FishTank && CanPlayBubbles) {
			if(Time.time - mLastTimeParticleWasPlayed > mTimeToPlayParticle) {
				bubbleParticle.Emit();
				// The emitter is stopped by method name after one second, so StopBubbleEmitter
				// must keep that name.
				Invoke("StopBubbleEmitter", 1f);
				mAnimatorController.SetTrigger("OnBubbleTrigger");
				mTimeToPlayParticle = UnityEngine.Random.Range(mMinTimeToPlayParticle, mMaxTimeToPlayParticle);
				mLastTimeParticleWasPlayed = Time.time;
			}
		}
		base.Update();
	}

	public void StopBubbleEmitter() {
		bubbleParticle.StopEmitting();
	}
}
