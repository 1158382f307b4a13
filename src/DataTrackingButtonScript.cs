/*
 * Labels a service-selection button with its service name on Start and lets callers swap the
 * button's sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class DataTrackingArgs : System.EventArgs
{
	public string DataServiceName;
}

public class DataTrackingButtonScript : MonoBehaviour {
	public string DataServiceName;
	public Text buttonText;
	public Button selectButton;

	// Use this for initialization
	void Start () {
		buttonText.text = DataServiceName;
	}

	#region public methods
	public void SetIcon(Sprite icon) {
		// Expects an Image on the same object as selectButton.
		Image selectButtonImage = selectButton.GetComponent<Image>();
		selectButtonImage.sprite = icon;
	}

	#endregion
}
