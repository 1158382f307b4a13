/*
 * Test helper: the game as the start runs it, driven by device commands.
 */
using System;
using System.Linq;
using Standin;
using UnityEngine;

public class GameSim : Sim
{
	public GameSim(string platform = "Android", bool debug = true) : base(platform, debug) { }

	/// <summary>Runs device commands, one a line.</summary>
	public void Do(params string[] commands)
	{
		foreach (string c in commands) Device.Execute(c);
	}

	public string Screen { get { return Device.Show(); } }

	/// <summary>Where the object is on the screen.</summary>
	public static Vector3 OnScreen(GameObject go)
	{
		return go.transform is RectTransform ? go.transform.position : Camera.main.WorldToScreenPoint(go.transform.position);
	}

	public void Tap(GameObject go)
	{
		Vector3 p = OnScreen(go);
		Do(string.Format(System.Globalization.CultureInfo.InvariantCulture, "tap {0} {1}", p.x, p.y));
	}

	/// <summary>A finger drags from one object to another over the given time, and stays there a while.</summary>
	public void Drag(GameObject from, GameObject to, float seconds, float hold = 0)
	{
		Do(DragCommand(OnScreen(from), OnScreen(to), seconds, hold));
	}

	/// <summary>Starts the game and picks the test-steps tracker, which brings the tank.</summary>
	public void StartInTank()
	{
		Do("wait 1", "click TestStepsButton", "wait 3");
	}

	/// <summary>From the plain tank: opens the side menu, the store and a category, and buys the item after the confirmation.</summary>
	public void Buy(string category, string item)
	{
		Do("click MenuButton", "wait 1", "click StoreButton", "click Category" + category, "click " + item, "click Yes", "wait 0.5");
	}

	static string DragCommand(Vector3 a, Vector3 b, float seconds, float hold = 0)
	{
		return string.Format(System.Globalization.CultureInfo.InvariantCulture, "drag {0} {1} {2} {3} {4} {5}", a.x, a.y, b.x, b.y, seconds, hold);
	}

	/// <summary>A drag on empty water that pans the camera to its limit the way a finger will go, where it then stays under that finger.</summary>
	void PanToward(Vector3 way)
	{
		Vector3 step = new Vector3(240 * Math.Sign(Math.Round(way.x / 20)), 250 * Math.Sign(Math.Round(way.y / 20)));
		Do(DragCommand(new Vector3(360, 850) - step, new Vector3(360, 850) + step, 0.3f), "wait 1");
	}

	/// <summary>Drags an item to where a point of the tank is and lets go. The camera pans with the finger: a bought
	/// item follows any finger at once, so the finger goes down beside the point and moves onto it; any other is held
	/// and dragged after the camera is panned to its limit the way the finger will go.</summary>
	public void DragTo(Component item, Vector3 to)
	{
		Vector3 at = Camera.main.WorldToScreenPoint(to);
		if (item.GetComponent<Item>().IsEditable)
		{
			Do(DragCommand(at + new Vector3(10, 0), at, 0.3f));
			return;
		}
		for (int i = 0; i < 2; i++)
		{
			PanToward(Camera.main.WorldToScreenPoint(to) - OnScreen(item.gameObject));
		}
		Do(DragCommand(OnScreen(item.gameObject), Camera.main.WorldToScreenPoint(to), 2));
	}

	/// <summary>A point of the tank's floor.</summary>
	public static Vector3 Floor(float x, float z) { return new Vector3(x, -29.5f, z); }

	/// <summary>The hint that follows the fish, tapped and its message closed, as a player clears it out of the way of the next touches.</summary>
	public void DismissHint()
	{
		if (GameObject.Find("TutorialHint") != null) Do("click TutorialHint", "click OK");
	}

	/// <summary>A started game past the walk-through, with the debug cheat's coins.</summary>
	public static GameSim RichTank()
	{
		GameSim sim = new GameSim();
		sim.StartInTank();
		sim.FinishOnboarding();
		sim.DismissHint();
		sim.Do("click CheatAddMoney");
		return sim;
	}

	public static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

	/// <summary>The new player's walk-through: allow, swipe the menu open, tap challenges.</summary>
	public void FinishOnboarding()
	{
		Do("click AllowNotifications", "drag 45 640 300 640", "wait 1", "click ChallengesButton", "wait 1");
	}
}
