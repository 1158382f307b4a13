/*
 * A message with an OK button. A message asked for while another shows waits for it to close;
 * closing a message runs its callback, then shows the next.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MessagePopup : MonoBehaviour
{
	public GameObject panel;
	public Text messageText;
	public Button okButton;

	private readonly Queue<KeyValuePair<string, Action>> waiting = new Queue<KeyValuePair<string, Action>>();
	private Action onClose;

	private static MessagePopup instance = null;

	public static MessagePopup Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<MessagePopup>();
			}
			return instance;
		}
	}

	void Awake()
	{
		okButton.onClick.AddListener(Close);
	}

	public void Show(string text, Action onClose = null)
	{
		if (panel.activeSelf)
		{
			waiting.Enqueue(new KeyValuePair<string, Action>(text, onClose));
			return;
		}
		this.onClose = onClose;
		messageText.text = text;
		panel.SetActive(true);
	}

	public void Close()
	{
		panel.SetActive(false);
		Action closed = onClose;
		onClose = null;
		if (closed != null)
		{
			closed();
		}
		if (waiting.Count > 0 && !panel.activeSelf)
		{
			KeyValuePair<string, Action> next = waiting.Dequeue();
			Show(next.Key, next.Value);
		}
	}
}
