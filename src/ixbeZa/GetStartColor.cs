/*
 * Tints this GUI texture with the painter's starting paint colour once at startup.
 */
using UnityEngine;

namespace ixbeZa {
public class GetStartColor : MonoBehaviour {
	public GameObject canvas;
	
	void Start() {
		GetComponent<GUITexture>().color = canvas.GetComponent<MobilePaint>().paintColor;
	}
}

}
