/*
 * Part of the tracker stand-ins: the steps that the fitness trackers counted, read from the steps
 * file named by the FQ_STEPS setting. The file is a JSON object of day totals, for example
 * {"2026-12-17": 8000, "2026-12-18": 4200}.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace Standin.Trackers
{
	public static class StepsFile
	{
		/// <summary>Steps by local day; a missing or empty file means no steps.</summary>
		public static SortedDictionary<DateTime, int> Read()
		{
			SortedDictionary<DateTime, int> days = new SortedDictionary<DateTime, int>();
			string path = Settings.StepsFile;
			if (!File.Exists(path)) return days;
			string text = File.ReadAllText(path);
			if (string.IsNullOrWhiteSpace(text)) return days;
			foreach (KeyValuePair<string, int> day in JsonSerializer.Deserialize<Dictionary<string, int>>(text))
			{
				days[DateTime.ParseExact(day.Key, "yyyy-MM-dd", CultureInfo.InvariantCulture)] = day.Value;
			}
			return days;
		}

		/// <summary>The days the file lists from the first to the last date, both included.</summary>
		public static List<KeyValuePair<DateTime, int>> Recorded(DateTime first, DateTime last)
		{
			return Read().Where(d => d.Key >= first.Date && d.Key <= last.Date).ToList();
		}
	}
}
