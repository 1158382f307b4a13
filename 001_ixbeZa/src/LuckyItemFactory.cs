/*
 * Puts a lucky item in the tank when its condition holds and none of its kind is there yet.
 */
using UnityEngine;

public class LuckyItemFactory : MonoBehaviour
{
	public LuckyItem[] luckyItems;

	private static LuckyItemFactory instance = null;

	public static LuckyItemFactory Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<LuckyItemFactory>();
			}
			return instance;
		}
	}

	public void CheckForLuckyItems()
	{
		foreach (LuckyItem prefab in luckyItems)
		{
			if (FindObjectOfType(prefab.GetType()) == null && prefab.SatisfiesCondition())
			{
				Instantiate(prefab.gameObject);
			}
		}
	}
}
