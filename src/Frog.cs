/*
 * Places a frog item at a randomly chosen FrogContainer and pays its gold when rewarded.
 * SatisfiesCondition allows it only once a container has registered and more than
 * minItemAppearTime minutes have passed since the shared lastAwardedTime. Start resets that time
 * and passes goldReward to every FrogSprite in sprites.
 */
using UnityEngine;
using System;

public class Frog : LuckyItem {

	public override bool SatisfiesCondition ()
	{
		bool toRet = false;

		double minSinceLastAward = (DateTime.Now - lastAwardedTime).TotalMinutes;

		if (FrogContainer.Instances.Length > 0 && minSinceLastAward > minItemAppearTime) {
			Debug.Log ("Froggy ok!");
			toRet = true;
		}

		return toRet;
	}

	public FrogSprite[] sprites;

	void Start(){
		LuckyItem.lastAwardedTime = DateTime.Now;
		FrogContainer[] containers = FrogContainer.Instances;
		int randomIndex = UnityEngine.Random.Range (0, containers.Length);
		this.transform.SetParent (containers[randomIndex].transform);
		this.transform.localPosition = Vector3.zero;

		for (int i = 0; i < sprites.Length; i++) {
			sprites[i].goldReward = this.goldReward;
		}

		TutorialMessageControler.Instance.AddMessage (3, this.gameObject);
		TutorialMessageControler.Instance.StartTutorial();
	}

	public override void Reward ()
	{
		SaveLoad.gameData.AddDebugMoney (goldReward);
	}
}
