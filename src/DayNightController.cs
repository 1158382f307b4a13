/*
 * Tints this object's overlay material between a day look and a night look. It checks every 2
 * seconds until the "first_fish" preference equals 1. After that, every 60 seconds it blends both
 * the colour and _Transparency by the night fraction from DayTimeUtils.
 */
using System.Collections;
using UnityEngine;

public class DayNightController : MonoBehaviour {
	private const float DAY_TRANSPARENCY = 0f;
	private const float NIGHT_TRANSPARENCY = 0.578f;

	private static readonly Color DAY_COLOR = new Color(0.1679f, 1f, 0.8945f, 0.1601f);//cor
	private static readonly Color NIGHT_COLOR = new Color(0f, 0f, 0f, 0f);//cor

	private Material _overlayMaterial;

	private void Awake() {
		_overlayMaterial = GetComponent<MeshRenderer>().material;
		StartCoroutine(UpdateNightCoroutine());
	}

	private IEnumerator UpdateNightCoroutine() {
		while(true) {
			if(PlayerPrefs.HasKey("first_fish") && PlayerPrefs.GetInt("first_fish") == 1) {
				float nightPercentage = DayTimeUtils.CalculateNightPercentage();

				Color currentColor = Color.Lerp(DAY_COLOR, NIGHT_COLOR, nightPercentage);
				// Lerp clamps the fraction to 0..1; at 0.5 the transparency is 0.289, halfway to
				// the night value.
				float currentTransparency = Mathf.Lerp(DAY_TRANSPARENCY, NIGHT_TRANSPARENCY, nightPercentage);

				_overlayMaterial.SetColor("_Color", currentColor);
				_overlayMaterial.SetFloat("_Transparency", currentTransparency);

				yield return new WaitForSeconds(60);
			}else {
				yield return new WaitForSeconds(2);
			}
		}
	}
}
