/*
 * Logs out the assigned controller, then destroys the GameObject three levels up in the hierarchy.
 */
using UnityEngine;
using UnityEngine.UI;

public class WebViewBackButton : MonoBehaviour {

	public BaseDataController controller;
	
	public void DestroyWebView() {
		controller.Logout ();
		Destroy(transform.parent.parent.parent.gameObject);
	}
}
