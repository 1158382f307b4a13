/*
 * Asks the player to confirm a purchase, then buys the item; without enough coins nothing is
 * bought and the player is told so.
 */
using UnityEngine;

public class BuyMenu : MonoBehaviour
{
	private UiItem item;

	private static BuyMenu instance = null;

	public static BuyMenu Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<BuyMenu>();
			}
			return instance;
		}
	}

	public void TryToBuy(UiItem item)
	{
		this.item = item;
		ConfirmationPopupMessage.Instance.Show("Buy " + item.nameText.text + " for " + item.price + " coins?", Confirmed, true);
	}

	private void Confirmed(bool yes)
	{
		if (!yes)
		{
			return;
		}
		if (!item.TryToBuy())
		{
			MessagePopup.Instance.Show("You don't have enough coins.");
		}
		EditIemsPanel.Instance.RestoreStore();
	}
}
