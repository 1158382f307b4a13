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
		Vector3 a = OnScreen(from), b = OnScreen(to);
		Do(string.Format(System.Globalization.CultureInfo.InvariantCulture, "drag {0} {1} {2} {3} {4} {5}", a.x, a.y, b.x, b.y, seconds, hold));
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

	/// <summary>Holds a bought item, then drags it to a point of the screen and lets go.</summary>
	public void DragTo(Component item, float x, float y)
	{
		Vector3 p = OnScreen(item.gameObject);
		Do(string.Format(System.Globalization.CultureInfo.InvariantCulture, "drag {0} {1} {2} {3} 2", p.x, p.y, x, y));
	}

	/// <summary>A started game past the walk-through, with the debug cheat's coins.</summary>
	public static GameSim RichTank()
	{
		GameSim sim = new GameSim();
		sim.StartInTank();
		sim.FinishOnboarding();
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
