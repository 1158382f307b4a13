/*
 * Holds references to a store icon's name text, description text and image.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoreUiIcon : MonoBehaviour
{
    public Text itemName;
    public Text description;
    public Image icon;
}
