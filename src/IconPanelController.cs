/*
 * Refreshes every store entry under this panel once game data has loaded. Each UiItem is filled
 * from the data manager and its texts are set. Its button is enabled only when the player can
 * afford the price. Two entries get extra checks after the price check, so they can stay disabled
 * even when affordable.
 */
using UnityEngine;

public class IconPanelController : MonoBehaviour
{
    public UiItem[] items;

	void Awake()
	{
		// The entries are collected once here, so children added later are not refreshed by
		// ResetStore.
		items = GetComponentsInChildren<UiItem>();
	}

	public void ResetStore()
	{
		if (DataManager.Instance.dataLoaded)
		{
			foreach (UiItem i in items)
			{
				DataManager.Instance.fillUIItem(i.id,i);
				i.nameText.text = i.name;
				i.descriptionText.text = i.description;
				i.priceText.text = i.price.ToString();

				if (SaveLoad.gameData.GetMoney() < i.price)
				{
					i.priceText.color = new Color(0.5f, 0, 0);
					i.GetComponent<UnityEngine.UI.Button>().interactable = false;
				}
				else
				{
					i.priceText.color = Color.white;
					i.GetComponent<UnityEngine.UI.Button>().interactable = true;
				}

				//Disable Pink Bubble Filter until the player has the necessary item.
				if (i.id == 28 && !SaveLoad.gameData.HasItem(13, ItemCategory.Decoration))
				{
					i.GetComponent<UnityEngine.UI.Button>().interactable = false;
				}
			
				//Disable already bought items
				if (i.id == 29 && SaveLoad.gameData.HasItem(29, ItemCategory.Special))
				{
					i.GetComponent<UnityEngine.UI.Button>().interactable = false;
				}
			}
		}
	}
}
