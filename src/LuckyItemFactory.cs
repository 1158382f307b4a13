/*
 * Puts a lucky item in the tank when its condition holds and none of its kind is there yet; one
 * whose paying parts were all tapped is spent and taken away.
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
			LuckyItem present = (LuckyItem)FindObjectOfType(prefab.GetType());
			if (present != null && prefab.GetComponentsInChildren<LuckyItem>().Length > 1 && present.GetComponentsInChildren<LuckyItem>().Length == 1)
			{
				// Every part that pays was tapped: the item is spent.
				Destroy(present.gameObject);
				present = null;
			}
			if (present == null && prefab.SatisfiesCondition())
			{
				Instantiate(prefab.gameObject);
			}
		}
	}
}
