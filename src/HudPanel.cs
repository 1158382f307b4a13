/*
 * The tank screen's heads-up display: coins, food and medicine with their buttons, and the coin
 * multiplier a rewarded video gives, which ends when its time is up.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class HudPanel : MonoBehaviour
{
	public Button foodButton;
	public Button medicineButton;
	public Text moneyLabel;
	public Text foodLabel;
	public Text medicineLabel;
	public Text multiplierLabel;
	public float multiplierMinutes = 60f;

	private static HudPanel instance = null;

	public static HudPanel Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<HudPanel>();
			}
			return instance;
		}
	}

	public void ShowHudButtons()
	{
		foodButton.gameObject.SetActive(true);
		medicineButton.gameObject.SetActive(true);
	}

	public void SetCoinMultiplier(int multiplier)
	{
		SaveLoad.gameData.multiplier = multiplier;
		SaveLoad.gameData.multiplierExpiration = DateTime.Now.AddMinutes(multiplierMinutes);
		SaveLoad.Save();
	}

	void Update()
	{
		GameData data = SaveLoad.gameData;
		if (data == null)
		{
			return;
		}
		if (data.multiplier > 1 && DateTime.Now > data.multiplierExpiration)
		{
			data.multiplier = 1;
			SaveLoad.Save();
		}
		multiplierLabel.gameObject.SetActive(data.multiplier > 1);
		multiplierLabel.text = "x" + data.multiplier;
	}
}
