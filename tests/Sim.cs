/*
 * Test helper: a fresh device for each test (a new data folder, settings, the web-service
 * stand-in on loopback, the game started as a new process starts it) and a record of what the game
 * printed. Restart quits the app and starts it again on the same data folder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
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
		Device.Online = true;
		Console.SetOut(log);
		NewProcess();
	}

	static readonly Dictionary<FieldInfo, object> firstValues = Snapshot();

	/// <summary>The game's static fields as a new process has them (collections copied, so later changes to them don't count).</summary>
	static Dictionary<FieldInfo, object> Snapshot()
	{
		Dictionary<FieldInfo, object> values = new Dictionary<FieldInfo, object>();
		foreach (Type t in typeof(GameData).Assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition))
		{
			RuntimeHelpers.RunClassConstructor(t.TypeHandle);
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where(f => !f.IsLiteral))
			{
				values[f] = Copy(f.GetValue(null));
			}
		}
		return values;
	}

	static object Copy(object value)
	{
		if (value is IList && value.GetType().IsGenericType)
		{
			IList copy = (IList)Activator.CreateInstance(value.GetType());
			foreach (object item in (IList)value) copy.Add(item);
			return copy;
		}
		if (value is ICollection && value.GetType().IsGenericType)
		{
			return Activator.CreateInstance(value.GetType(), value);
		}
		return value;
	}

	/// <summary>The app quits and starts again on the same data folder.</summary>
	public void Restart()
	{
		Player.Quit();
		NewProcess();
	}

	/// <summary>The game's static state back to what a new process has, then the start.</summary>
	static void NewProcess()
	{
		foreach (KeyValuePair<FieldInfo, object> v in firstValues)
		{
			object fresh = Copy(v.Value);
			object live = v.Key.GetValue(null);
			if (!v.Key.IsInitOnly) v.Key.SetValue(null, fresh);
			else if (live is Array) continue;
			else if (live is IDictionary)
			{
				((IDictionary)live).Clear();
				foreach (DictionaryEntry e in (IDictionary)fresh) ((IDictionary)live).Add(e.Key, e.Value);
			}
			else if (live is IList)
			{
				((IList)live).Clear();
				foreach (object item in (IList)fresh) ((IList)live).Add(item);
			}
			else if (live is ICollection) live.GetType().GetMethod("Clear").Invoke(live, null);
		}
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

	/// <summary>Runs with the device's clock in the given time zone, then puts the zone back.</summary>
	public static void InTimeZone(string zone, Action run)
	{
		string before = Environment.GetEnvironmentVariable("TZ");
		Environment.SetEnvironmentVariable("TZ", zone);
		TimeZoneInfo.ClearCachedData();
		try
		{
			run();
		}
		finally
		{
			Environment.SetEnvironmentVariable("TZ", before);
			TimeZoneInfo.ClearCachedData();
		}
	}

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
		try { Directory.Delete(Data, true); } catch (IOException) { }
	}
}
