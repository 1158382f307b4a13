/*
 * Exposes two functions linked natively into the app: one takes a URL to show, the other takes no
 * arguments.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class SafariViewControllerShim 
{
	
	[DllImport ("__Internal")]
	public static extern void showSafariViewController(string url);

	[DllImport ("__Internal")]
	public static extern void dismissFuckingStupidSafariController();
}
