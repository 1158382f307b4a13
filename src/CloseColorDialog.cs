/*
 * Closing the dialog hides this button at once, then after 0.4 seconds toggles the palette's modal
 * background and shows the button again.
 */
using UnityEngine;

public class CloseColorDialog : MonoBehaviour {
	public GameObject paletteButton;
	
	void OnMouseDown() {
    	Invoke("DelayedToggle", 0.4f);
		GetComponent<GUITexture>().enabled = false;
	}

	void DelayedToggle() {
		paletteButton.GetComponent<PaletteDialog>().ToggleModalBackground();
		GetComponent<GUITexture>().enabled = true;
	}
}
