/*
 * Switches the painter to brush mode whenever this toggle turns on; turning it off changes
 * nothing, so the mode follows whichever toggle was switched on last.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ixbeZa {
public class ToggleBrushModeUI : MonoBehaviour {
	public MobilePaint mobilePaint;

	// Use this for initialization
	void Start () {
		if (mobilePaint == null) Debug.LogError("No MobilePaint assigned at "+transform.name);

		Toggle toggle = GetComponent<Toggle>();
		toggle.onValueChanged.AddListener(delegate {
			SetMode();
		});
	}

	public void SetMode() {
		Toggle toggle = GetComponent<Toggle>();
		if (toggle.isOn) mobilePaint.SetDrawModeBrush();
	}

}

}
