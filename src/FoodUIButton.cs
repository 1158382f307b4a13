/*
 * Food button handler. Dragging spawns a food item and hands it to its drag logic, but only while
 * the tank has no dirt and the HUD food button is enabled. Clicking offers to buy food, with a
 * confirmation popup, when saved money covers the item price.
 */
using UnityEngine;

public class FoodUIButton : MonoBehaviour 
{
    public UiItem uiItem;

    public void OnDrag()
    {
        // This is an exact zero check: any dirt at all blocks feeding and shows the algae message
        // instead.
        if (Tank.Instance.dirtyManager.DirtyPercentage == 0)
        {
            if (UiController.Instance.hudPanel.foodButton.interactable)
            {
                ItemFactory.Instance.InstantiateItem(23, LoadItemCallback, false);
            }
        }
        else
        {
            MessagePopup.Instance.Show("The tank is really dirty!\nPlease clean the algae first.");
        }
    }

    public void OnClick()
    {
        if (SaveLoad.gameData != null && SaveLoad.gameData.GetMoney() >= uiItem.price)
        {
            ConfirmationPopupMessage.Instance.Show("Would you like to buy some food?", TryBuyFood, true);
        }
    }

    public void TryBuyFood(bool result)
    {
        if (result)
        {
            // The store is restored before buying and the HUD buttons are shown after the purchase
            // attempt.
            EditIemsPanel.Instance.RestoreStore();
            uiItem.TryToBuy();
            HudPanel.Instance.ShowHudButtons();
        }
    }

    public void LoadItemCallback(Item i, Data data,ItemCategory kind)
    {
        if (i != null)
        {
            // The cast assumes the spawned item is a Food; any other Item type would throw
            // InvalidCastException.
            Food food = (Food)i;
            food.Drag();
        }
        else
        {
            Debug.Log(">>>>>>>>>>>>>>>>>>>>>> i was null <<<<<<<<<<<<<<<<<<<<");
        }
    }

}
