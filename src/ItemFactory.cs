/*
 * Makes the tank's items from the item prefabs (itemsList, filled once the store data has loaded)
 * and keeps track of the ones it made. A request made before the prefabs are there waits for them,
 * so the callback may come later. A new filter is recorded as owned, with its running time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ItemFactory : MonoBehaviour
{
	public List<GameObject> itemsList;

	private readonly Dictionary<int, GameObject> items = new Dictionary<int, GameObject>();

	private static ItemFactory instance = null;

	public static ItemFactory Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<ItemFactory>();
			}
			return instance;
		}
	}

	public void InstantiateItem(int id, Action<Item, Data, ItemCategory> callback, bool load = false, Data data = null, ItemCategory kind = ItemCategory.Fish)
	{
		StartCoroutine(WaitAndInstantiate(id, callback, load, data, kind));
	}

	IEnumerator WaitAndInstantiate(int id, Action<Item, Data, ItemCategory> callback, bool load, Data data, ItemCategory kind)
	{
		while (itemsList == null || !DataManager.Instance.dataLoaded)
		{
			yield return null;
		}
		GameObject prefab = itemsList.FirstOrDefault(p => p.GetComponent<Item>() != null && p.GetComponent<Item>().id == id);
		if (prefab == null)
		{
			Debug.LogError("No item with id " + id);
			yield break;
		}
		GameObject go = (GameObject)Instantiate(prefab);
		items[go.GetInstanceID()] = go;
		Item item = go.GetComponent<Item>();
		if (!load && item.category == ItemCategory.Filtration)
		{
			DecorativeData filter = SaveLoad.gameData.AddDecorative(id);
			filter.mPosX = go.transform.position.x;
			filter.mPosY = go.transform.position.y;
			filter.mPosZ = go.transform.position.z;
			filter.finishTime = DateTime.Now.AddSeconds(DataManager.Instance.GetEffectTime(id) * 60);
			((Decorative)item).Load(filter);
			SaveLoad.Save();
			data = filter;
		}
		callback(item, data, load ? kind : item.category);
	}

	public void DestroyItem(int instanceId)
	{
		items.Remove(instanceId);
	}

	public void DeleteAllItems()
	{
		foreach (GameObject go in items.Values.ToList())
		{
			if (go != null)
			{
				Destroy(go);
			}
		}
		items.Clear();
	}
}
