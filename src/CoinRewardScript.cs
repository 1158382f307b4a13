/*
 * The coin popup: shows how many coins were won for a few seconds.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CoinRewardScript : MonoBehaviour
{
	public GameObject panel;
	public Text amountText;

	public static CoinRewardScript instance = null;

	void Awake()
	{
		instance = this;
	}

	public void Show(int amount, float seconds)
	{
		amountText.text = "+" + amount;
		panel.SetActive(true);
		StopCoroutine("Hide");
		StartCoroutine("Hide", seconds);
	}

	IEnumerator Hide(float seconds)
	{
		yield return new WaitForSeconds(seconds);
		panel.SetActive(false);
	}
}
