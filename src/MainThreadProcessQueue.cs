/*
 * One scene-wide object named MainThreadProcessQueue, kept across scene loads. It runs actions
 * queued from any thread in its Update, hosts the coroutines of classes that are not scripts, and
 * raises OnOpenURL when the OS reopens the app with a link (the native side sends the link to
 * OpenURL through UnitySendMessage).
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MainThreadProcessQueue : MonoBehaviour
{
	private static MainThreadProcessQueue current;
	private static readonly Queue<Action> queue = new Queue<Action>();

	public static event Action<string> OnOpenURL = delegate { };

	/// <summary>The instance, made on first use when Initialize has not run yet.</summary>
	public static MainThreadProcessQueue Current
	{
		get
		{
			Initialize();
			return current;
		}
	}

	public static void Initialize()
	{
		if (current != null)
		{
			return;
		}
		GameObject go = new GameObject("MainThreadProcessQueue");
		current = go.AddComponent<MainThreadProcessQueue>();
		DontDestroyOnLoad(go);
	}

	public static void QueueOnMainThread(Action action)
	{
		lock (queue)
		{
			queue.Enqueue(action);
		}
	}

	void Update()
	{
		while (true)
		{
			Action action;
			lock (queue)
			{
				if (queue.Count == 0)
				{
					return;
				}
				action = queue.Dequeue();
			}
			action();
		}
	}

	public void OpenURL(string url)
	{
		OnOpenURL(url);
	}
}
