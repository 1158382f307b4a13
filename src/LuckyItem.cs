/*
 * Something that may turn up in the tank and pays when tapped. lastAwardedTime is when the last
 * one turned up.
 */
using System;
using UnityEngine;

public abstract class LuckyItem : MonoBehaviour
{
	public int goldReward = 5;
	public float minItemAppearTime = 30f;

	public static DateTime lastAwardedTime = DateTime.MinValue;

	public abstract bool SatisfiesCondition();

	public abstract void Reward();
}
