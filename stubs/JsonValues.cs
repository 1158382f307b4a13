/*
 * Part of the stand-ins: the plain values of a JSON text (dictionaries, lists, strings, numbers,
 * booleans, null), shared by the BestHTTP, MiniJSON and Parse stand-ins.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace Standin
{
	internal static class JsonValues
	{
		/// <summary>The value the JSON text holds; null when the text is not JSON.</summary>
		public static object Read(string json, bool wholeAsLong)
		{
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(json)) return Of(doc.RootElement, wholeAsLong, null);
			}
			catch (JsonException)
			{
				return null;
			}
		}

		/// <summary>The element's value: numbers as double, or as long when whole and wholeAsLong is set;
		/// each object's dictionary goes through objects when it is given.</summary>
		public static object Of(JsonElement e, bool wholeAsLong, Func<Dictionary<string, object>, object> objects)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					Dictionary<string, object> d = e.EnumerateObject().ToDictionary(p => p.Name, p => Of(p.Value, wholeAsLong, objects));
					return objects == null ? d : objects(d);
				case JsonValueKind.Array: return e.EnumerateArray().Select(v => Of(v, wholeAsLong, objects)).ToList();
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number:
					long l;
					return wholeAsLong && e.TryGetInt64(out l) ? (object)l : e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}
	}
}
