/*
 * Clears the painter's image when this object is clicked or tapped.
 */
using UnityEngine;

namespace ixbeZa {
public class ClearButton : MonoBehaviour {
	public GameObject painter;

	void OnMouseDown() {
		painter.GetComponent<MobilePaint>().ClearImage();
	}
}

}
