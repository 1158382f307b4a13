/*
 * Opens or closes the palette by flipping the canvas between layers 0 and 2 and showing or hiding
 * the modal background; opening and closing share one toggle, so each call undoes the last.
 */
using UnityEngine;

public class PaletteDialog : MonoBehaviour {
	public GameObject modalBackground;
	public GameObject canvas;
	
	void OnMouseDown() {
		OpenPalette();
	}
	
	void OpenPalette() {
		ToggleModalBackground();
	}
	
	void ClosePalette() {
		ToggleModalBackground();
	}
	
	public void ToggleModalBackground() {		
		canvas.layer = (canvas.layer == 0) ? 2 : 0;
		modalBackground.SetActive(!modalBackground.activeSelf);
	}
}
