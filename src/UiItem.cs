/*
 * One store entry, which also carries out its own purchase. TryToBuy checks money and then takes
 * one of several paths. Item 29 opens background selection, and a filter restarts the timer of an
 * owned decoration. Other items are spawned through the factory, and food or medicine is added up
 * to a cap. An affordable purchase then sends a BuyItem analytics event. LoadItemCallback places
 * the spawned item by category and switches the game state. Tap sends taps either to background
 * selection or to the buy menu.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class UiItem : MonoBehaviour
{
    public Text nameText;
    public Text descriptionText;
    public Text priceText;
    public Text amountText;

    public ItemCategory category;

    public int id;
    public int amount;
    public int price;
    public string itemName;
    public string description;
    public bool IsInTheFloor;
    public bool CanHasSpot;

    Vector3 tankReferencePosition;

    public float distanceToStartDragging = 10;

    /// <summary>
    /// These are the caps for stored food and medicine. A purchase that would pass a cap adds only
    /// the remainder.
    /// </summary>
    public int foodMaxLimit = 99;
    public int medicineMaxLimit = 99;

    // Use this for initialization
    void Start()
    {
        tankReferencePosition = UiController.Instance.tankReference.transform.position;
    }

    private bool IsBackgroundItemAndAlreadyPurchased()
    {
        return id == 29 && SaveLoad.gameData.HasItem(id, category);
    }

    public bool TryToBuy()
    {
        bool result = true;
        if (SaveLoad.gameData.GetMoney() >= price)
        {
            // Every category other than food and medicine is a one-off item, charged once after
            // the branch below.
            if (category != ItemCategory.Food && category != ItemCategory.Medicine)
            {
                //Buy Background
                if (id == 29)
                {
                    UiController.Instance.ChangeState(GameState.TankBackgroundSelect);
                    SaveLoad.gameData.AddSpecial(id);
                    SaveLoad.Save(false);
                    UiController.Instance.SetTankButtonAvailable(true);
                }
                else if (category == ItemCategory.Filtration && SaveLoad.gameData.HasItem(id, ItemCategory.Decoration))
                {
                    // The effect time is taken as minutes. Example: 30 gives a finish time 1800
                    // seconds from now.
                    SaveLoad.gameData.decorativeItems.Find(x => x.id == id).finishTime = DateTime.Now.AddSeconds(DataManager.Instance.GetEffectTime(id) * 60);
                    SaveLoad.Save(false);
                    UiController.Instance.ChangeState(GameState.FishTank);
                }
                else
                {
                    // Item 26 is not spawned while a HermitShell instance exists. This returns
                    // true before any money is spent or any event is sent.
                    if (id == 26 && HermitShell.Instance != null)
                    {
                        return true;
                    }

                    ItemFactory.Instance.InstantiateItem(id, LoadItemCallback);
                }

                SaveLoad.gameData.SpendMoney(price);
            }
            else
            {
                if (category == ItemCategory.Food)
                {
                    if (SaveLoad.gameData.foodAmount < foodMaxLimit)
                    {
                        SaveLoad.gameData.SpendMoney(price);
                        // The argument is the pack size, or cap minus stock when the pack would
                        // overshoot. Example: cap 99, stock 95 and pack 10 pass 4, and the full
                        // price is still charged.
                        SaveLoad.gameData.SetFood((SaveLoad.gameData.foodAmount + amount > foodMaxLimit) ? foodMaxLimit - SaveLoad.gameData.foodAmount : amount);
                        SaveLoad.Save(false);
                    }
                    else {
                        // At the cap nothing is charged or saved and no BuyItem event is sent, but
                        // the method returns true.
                        MessagePopup.Instance.Show("Food limit reached. Can not buy more food.");
                        return result;
                    }
                }

                if (category == ItemCategory.Medicine)
                {
                    if (SaveLoad.gameData.medicineAmount < medicineMaxLimit)
                    {
                        SaveLoad.gameData.SpendMoney(price);
                        SaveLoad.gameData.SetMedicine((SaveLoad.gameData.medicineAmount + amount > medicineMaxLimit) ? medicineMaxLimit - SaveLoad.gameData.medicineAmount : amount);
                        SaveLoad.Save(false);
                    }
                    else {
                        MessagePopup.Instance.Show("Medicine limit reached. Can not buy more medicine.");
                        return result;
                    }
                }
            }

			// The name recorded is the label text, not the itemName field.
			string eventName = "BuyItem";
			Dictionary<string,object> d = new Dictionary<string, object>();
			d.Add("item",nameText.text);
			d.Add("category",category.ToString());
			d.Add("item_id",id);
			d.Add("price",price);
			Mixpanel.SendEvent(eventName, d);
        }
        else
        {
            result = false;
        }

        return result;
    }

    public void Tap()
    {
        // An owned background reopens selection instead of being bought again. Item 28 reaches the
        // buy menu only while decoration 13 is owned.
        if (IsBackgroundItemAndAlreadyPurchased())
        {
            UiController.Instance.ChangeState(GameState.TankBackgroundSelect);
        }
        else if (id == 28)
        {
            if (SaveLoad.gameData.HasItem(13, ItemCategory.Decoration))
            {
                BuyMenu.Instance.TryToBuy(this);
            }
        }
        else
        {
            BuyMenu.Instance.TryToBuy(this);
        }
    }

    public void LoadItemCallback(Item item, Data data, ItemCategory kind)
    {
        // Filtration items keep their spawn position. All other items start at the tank reference
        // cached in Start.
        if (category != ItemCategory.Filtration)
        {
            item.transform.position = tankReferencePosition;
        }

        item.Price = price;
        item.positionToRemove = -36;

        if (this.category == ItemCategory.Plant)
        {
            Plant plant = item as Plant;
            plant.GetAFreeSpot();
        }
        else if (category == ItemCategory.Decoration)
        {
            Decorative decoration = item as Decorative;

            if (decoration != null)
            {
                decoration.PlaceInCenter();
            }
        }
        else if (category == ItemCategory.Special)
        {
            Decorative decoration = item as Decorative;

            if (decoration != null)
            {
                decoration.PlaceInCenter();
            }
        }
        else if (category != ItemCategory.Filtration)
        {
            // The remaining categories are turned 90 degrees about Y and placed directly.
            item.transform.Rotate(new Vector3(0, 1, 0), 90);

            item.Place();
        }

        //Change to edit state
        if (category != ItemCategory.Food && category != ItemCategory.Filtration)
        {
            UiController.Instance.ChangeState(GameState.FishTankEditable);
        }
        else
        {
            UiController.Instance.ChangeState(GameState.FishTank);
        }
    }
}
