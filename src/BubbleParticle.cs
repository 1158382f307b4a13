/*
 * Grows a bubble by 0.015 per frame up to the largest maxSize its emitter has reached while
 * spinning it, and removes it through the emitter when it touches the ceiling or pops with an
 * effect.
 */
using UnityEngine;

public class BubbleParticle : MonoBehaviour {
	public GameObject popParticleReference;
	
	BubbleEmitter mEmitter;
	
	float maxSize;
	
	public BubbleEmitter Emitter {
		set {mEmitter = value;}
	}
	
	float mSize;
	
	void Update () {
		// The limit only ratchets upward, so when Stop resets the emitter's size, bubbles never
		// shrink.
		if (mEmitter.maxSize > maxSize) maxSize = mEmitter.maxSize;
		
		if (mSize < maxSize) mSize += 0.015f;

		transform.localScale = new Vector3(mSize, mSize, mSize);
		
		transform.Rotate(new Vector3 (1, 1, 1), 1);
	}
	
	void OnTriggerEnter(Collider other) {
		if (other.tag == "Ceiling") mEmitter.RemoveParticle(this);
	}
	
	public void SetSize(float size) {
		mSize = size;
	}
	
	public void Pop() {
		Instantiate(popParticleReference, this.transform.position, Quaternion.identity);
		mEmitter.RemoveParticle(this);
	}
}
