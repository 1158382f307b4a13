/*
 * Destroys its own object after one particle start lifetime, read from the attached ParticleSystem
 * when Start runs.
 */
using UnityEngine;

public class BubblePopParticle : MonoBehaviour {

	void Start () {
	
        ParticleSystem particleSystem = GetComponent<ParticleSystem>();

        Invoke("DestroyGameObject", particleSystem.startLifetime);
	}
	
    //Destroy gameobject when start Lifetime ends.
    void DestroyGameObject()
    {
        Destroy(gameObject);
    }
}
