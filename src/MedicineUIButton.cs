/*
 * Drives the medicine button. A drag spawns item 24 and starts dragging it, but only when the tank
 * has no dirt and the HUD button is enabled. A click asks for confirmation when the player can
 * afford the price. A confirmed answer resets the edit panel, buys through the linked UiItem and
 * shows the HUD buttons again.
 */
using UnityEngine;

public class MedicineUIButton : MonoBehaviour
{
    public UiItem uiItem;

    public void OnDrag()
    {
        if (Tank.Instance.dirtyManager.DirtyPercentage == 0f)
        {
            if (UiController.Instance.hudPanel.medicineButton.interactable)
            {
                ItemFactory.Instance.InstantiateItem(24, LoadItemCallback);
            }
        }
        else {
            MessagePopup.Instance.Show("The tank is really dirty!\nPlease clean the algae first.");
        }
    }

    public void OnClick()
    {
        if (SaveLoad.gameData != null && SaveLoad.gameData.GetMoney() >= uiItem.price)
        {
            ConfirmationPopupMessage.Instance.Show("Would you like to buy some medicine?", TryBuyMedicine, true);
        }
    }

    public void TryBuyMedicine(bool result)
    {
        if (result)
        {
            EditIemsPanel.Instance.RestoreStore();
            uiItem.TryToBuy();
            HudPanel.Instance.ShowHudButtons();
        }
    }

    public void LoadItemCallback(Item i, Data data, ItemCategory kind)
    {
        Medicine medicine = (Medicine)i;
        medicine.Drag();
    }
}
