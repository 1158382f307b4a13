/*
 * Stand-in for the Google Fit Android plugin: the player's current activity, whose methods the
 * game calls through AndroidJavaObject. It answers through UnitySendMessage to the listener object
 * it is given, with step counts from the steps file: one entry per recorded day, keyed by interval,
 * each with its start time and its steps.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;

namespace Standin.Trackers
{
	public class GoogleFitActivity
	{
		/// <summary>The Java class whose static currentActivity the game reads.</summary>
		public class UnityPlayer
		{
			public static GoogleFitActivity currentActivity { get { return activity; } }
		}

		static readonly GoogleFitActivity activity = new GoogleFitActivity();
		internal static bool connected;

		/// <summary>The user grants access to Google Fit; the listener hears LoginComplete.</summary>
		public void RequestGoogleFit(string listener)
		{
			connected = true;
			Answer(listener, "LoginComplete", "");
		}

		public bool isGoogleFitConnected() { return connected; }

		public void QueryFitnessDataHourly(string start, string end, string listener, string callback)
		{
			Answer(listener, callback, Reply(start, end));
		}

		public void QueryFitnessDataDaily(string start, string end, string listener, string callback)
		{
			Answer(listener, callback, Reply(start, end));
		}

		/// <summary>The plugin answers a few frames later, as a native call does.</summary>
		static void Answer(string listener, string method, string argument)
		{
			Player.Arrive(Player.Expect(), () => Player.UnitySendMessage(listener, method, argument));
		}

		static string Reply(string start, string end)
		{
			DateTime first = DateTime.Parse(start, CultureInfo.InvariantCulture).ToLocalTime();
			DateTime last = DateTime.Parse(end, CultureInfo.InvariantCulture).ToLocalTime();
			Dictionary<string, object> intervals = new Dictionary<string, object>();
			foreach (KeyValuePair<DateTime, int> day in StepsFile.Recorded(first, last))
			{
				intervals[intervals.Count.ToString()] = new Dictionary<string, object>
				{
					{ "Start", day.Key.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ") },
					{ "Steps", day.Value }
				};
			}
			return JsonSerializer.Serialize(intervals);
		}
	}
}
