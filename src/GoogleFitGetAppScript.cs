/*
 * Explains how to get steps into Google Fit, shown when Google Fit gave no step history.
 */
using UnityEngine;
using UnityEngine.UI;

public class GoogleFitGetAppScript : MonoBehaviour
{
	public GameObject panel;
	public Button closeButton;

	private static GoogleFitGetAppScript instance = null;

	public static GoogleFitGetAppScript Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<GoogleFitGetAppScript>();
			}
			return instance;
		}
	}

	void Awake()
	{
		closeButton.onClick.AddListener(() => panel.SetActive(false));
	}

	public void Show()
	{
		panel.SetActive(true);
	}
}
