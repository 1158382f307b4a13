/*
 * Tracks whether a placement spot holds an item, and whether a decoration-category item's trigger
 * collider currently overlaps it. Other code sets occupancy through SetOcuppied and SetFree, while
 * Unity's trigger callbacks raise and clear the inactive flag.
 */
using UnityEngine;

public class Spot : MonoBehaviour {

    private Item mItem;
    /// <summary>
    /// Raised while a decoration overlaps this spot's trigger. Being public, it can also be set
    /// from outside.
    /// </summary>
    public bool mIsInactive;

    private bool mIsFree = true;

    public bool IsFree
    {
        get { return mIsFree; }
    }

    public bool IsInactive
    {
        get { return mIsInactive; }
    }

    public Item ItemInSpot
    {
        get { return mItem; }
    }

    public void SetOcuppied(Item item)
    {
        mIsFree = false;
        mItem = item;
    }

    public void SetFree()
    {
        mIsFree = true;
        mItem = null;
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Item")
        {
            Item item = other.gameObject.GetComponent<Item>();
            // The tagged collider may sit on a child object, so the Item is searched for on its
            // parents as well.
            if (item == null) item = other.gameObject.GetComponentInParent<Item>();
            if (item.category == ItemCategory.Decoration)
            {
                mIsInactive = true;
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.tag == "Item")
        {
            // Exit only clears a flag that an earlier enter raised. Non-decoration items leaving
            // never change it.
            if (mIsInactive)
            {
                Item item = other.GetComponent<Item>();
                if (item == null) item = other.GetComponentInParent<Item>();
                if (item.category == ItemCategory.Decoration)
                {
                    mIsInactive = false;
                }
            }
        }
    }
}
