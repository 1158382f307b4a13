/*
 * Keeps a particle system stopped at start. Play re-triggers it every loopTime seconds until Stop,
 * and PlayOneTime fires it once.
 */
using UnityEngine;
using System.Collections;

public class GFXTimer : MonoBehaviour
{
	public float loopTime = 3.0f;
	bool play;

	void Start ()
	{
		GetComponent<ParticleSystem> ().Stop ();
	}
	
	IEnumerator LoopTime ()
	{
		while (play) {
			GetComponent<ParticleSystem> ().Play ();

			yield return new WaitForSeconds (loopTime);
		}
	}

	public void Play ()
	{
		play = true;
		StartCoroutine (LoopTime ());
	}

	public void Stop ()
	{
		// Clearing the flag ends the loop only after the current wait finishes. Particles already
		// playing are not stopped.
		play = false;
	}

	public void PlayOneTime ()
	{
		GetComponent<ParticleSystem> ().Play ();
	}
}
