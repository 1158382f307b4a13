/*
 * A question with two buttons; the callback hears true for the first and false for the second.
 * The flag chooses the buttons' words: Yes and No for a choice, Remove and Cancel for a removal.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ConfirmationPopupMessage : MonoBehaviour
{
	public GameObject panel;
	public Text messageText;
	public Button yesButton;
	public Button noButton;
	public Text yesLabel;
	public Text noLabel;

	private Action<bool> callback;

	private static ConfirmationPopupMessage instance = null;

	public static ConfirmationPopupMessage Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<ConfirmationPopupMessage>();
			}
			return instance;
		}
	}

	void Awake()
	{
		yesButton.onClick.AddListener(() => Answer(true));
		noButton.onClick.AddListener(() => Answer(false));
	}

	public void Show(string text, Action<bool> callback, bool isChoice)
	{
		this.callback = callback;
		messageText.text = text;
		yesLabel.text = isChoice ? "Yes" : "Remove";
		noLabel.text = isChoice ? "No" : "Cancel";
		panel.SetActive(true);
	}

	private void Answer(bool yes)
	{
		panel.SetActive(false);
		Action<bool> answered = callback;
		callback = null;
		if (answered != null)
		{
			answered(yes);
		}
	}
}
