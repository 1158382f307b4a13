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

	/// <summary>Starts the game and picks the test-steps tracker, which brings the tank.</summary>
	public void StartInTank()
	{
		Do("wait 1", "click TestStepsButton", "wait 3");
	}
}
