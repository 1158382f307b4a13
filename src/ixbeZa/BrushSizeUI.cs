/*
 * Binds a UI slider to the painter's brush size: the slider starts at the current size, and each
 * new value is written back truncated to a whole number.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ixbeZa {
public class BrushSizeUI : MonoBehaviour {
	public MobilePaint mobilePaint;

	Slider slider;

	// Use this for initialization
	void Start () {
		if (mobilePaint == null) Debug.LogError("No MobilePaint assigned at "+transform.name);

		slider = GetComponent<Slider>();
		slider.value = mobilePaint.brushSize;
		slider.onValueChanged.AddListener((value) => 
		{
			mobilePaint.brushSize = (int)value;
		});
	}

}

}
