/*
 * Clickable frog piece whose condition always holds. On Reward it credits goldReward, spawns the
 * coin effect, saves and destroys itself.
 */
using UnityEngine;

public class FrogSprite : LuckyItem
{

	public GameObject coinReward;

	private static FrogSprite[] instances = null;

	public static FrogSprite[] Instances {
		get {
			if (instances == null) {
				instances = GameObject.FindObjectsOfType<FrogSprite> ();
			}
			return instances;
		}
	}

	public override void Reward ()
	{
		Debug.Log ("Froggy went a rewardin");
		SaveLoad.gameData.RewardMoney (goldReward);

		GameObject go = GameObject.Instantiate (coinReward);	
		go.transform.SetParent (this.transform);
		go.transform.localPosition = Vector3.zero;
		// Zeroing the position under the sprite and then reparenting keeps the effect at the
		// sprite's spot, and lets it outlive the Destroy below.
		go.transform.SetParent (this.transform.parent);
		SaveLoad.Save ();
		GameObject.Destroy (this.gameObject);
	}

	public override bool SatisfiesCondition ()
	{
		return true;
	}

}
