/*
 * Each container adds itself to a static registry in Awake, and Instances returns a fresh array
 * copy so callers cannot alter the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class FrogContainer : MonoBehaviour {

	private static List<FrogContainer> instances = new List<FrogContainer>();
	public static FrogContainer[] Instances{
		get { return FrogContainer.instances.ToArray(); }
	}

	void Awake(){
		Debug.Log ("FROG CONTAINER");
		FrogContainer.instances.Add (this);
	}
}
