/*
 * Test helper: a fresh device for each test (a new data folder, settings, the web-service
 * stand-in on loopback, an empty player loop) and a record of what the game printed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using Standin;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Sim : IDisposable
{
	static readonly TextWriter console = Console.Out;
	readonly StringWriter log = new StringWriter();

	public readonly string Data = Path.Combine(Path.GetTempPath(), "fq-test-" + Guid.NewGuid().ToString("N"));

	public Sim(string platform = "Android", bool debug = true)
	{
		Directory.CreateDirectory(Data);
		Environment.SetEnvironmentVariable("FQ_DATA", Data);
		Environment.SetEnvironmentVariable("FQ_STEPS", Path.Combine(Data, "steps.json"));
		Environment.SetEnvironmentVariable("FQ_FACEBOOK", Path.Combine(Data, "facebook.json"));
		Environment.SetEnvironmentVariable("FQ_PLATFORM", platform);
		Environment.SetEnvironmentVariable("FQ_DEBUG", debug ? "1" : "0");
		Console.SetOut(log);
		Program.Boot();
	}

	public string Log { get { return log.ToString(); } }

	/// <summary>Steps the trackers counted, by days before today.</summary>
	public void Steps(params (int daysAgo, int steps)[] days)
	{
		File.WriteAllText(Environment.GetEnvironmentVariable("FQ_STEPS"),
			JsonSerializer.Serialize(days.ToDictionary(d => DateTime.Today.AddDays(-d.daysAgo).ToString("yyyy-MM-dd"), d => d.steps)));
	}

	public void Seconds(float s) { Player.RunSeconds(s); }

	/// <summary>The app link the browser's sign-in page sent the user back with, last of all.</summary>
	public string AppLink()
	{
		MatchCollection m = Regex.Matches(Log, @"sends you back to the app: (\S+)");
		Assert.NotEmpty(m);
		return m[m.Count - 1].Groups[1].Value;
	}

	/// <summary>The OS reopens the app with the link.</summary>
	public void OpenApp(string link)
	{
		Player.UnitySendMessage("MainThreadProcessQueue", "OpenURL", link);
		Seconds(0.2f);
	}

	public void Dispose()
	{
		Console.SetOut(console);
		File.WriteAllText(Path.Combine(Path.GetTempPath(), "fq-last-test.log"), Log);
		try { Directory.Delete(Data, true); } catch (IOException) { }
	}
}
