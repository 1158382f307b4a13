/*
 * The start: it plays the engine's part for the game. It registers the two scenes the game expects
 * (Login first, then FishTank) and the item prefabs, brings up the web-service stand-in on loopback,
 * runs the player loop, and reads device commands from standard input (see README).
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using Standin;

public static class Program
{
	public static int Main(string[] args)
	{
		Boot();
		BlockingCollection<string> commands = new BlockingCollection<string>();
		new Thread(() =>
		{
			string line;
			while ((line = Console.ReadLine()) != null) commands.Add(line);
			commands.CompleteAdding();
		}) { IsBackground = true }.Start();
		while (true)
		{
			string line;
			if (commands.TryTake(out line, (int)(Player.FrameTime * 1000)))
			{
				if (!Device.Execute(line)) break;
			}
			else if (commands.IsCompleted)
			{
				break;
			}
			else
			{
				Player.Frame();
			}
		}
		Player.Quit();
		return 0;
	}

	/// <summary>Everything the engine does before the first frame.</summary>
	public static void Boot()
	{
		Player.Reset();
		Standin.Trackers.WebServices.Start();
		Player.RegisterScene("Login", LoginScene.Build);
		Player.RegisterScene("FishTank", FishTankScene.Build);
		Prefabs.Register();
		Player.LoadScene("Login");
	}
}
