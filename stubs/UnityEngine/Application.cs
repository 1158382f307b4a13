/*
 * Stand-in for the engine's application services (UnityEngine): Application, Debug (to standard
 * output), Time, PlayerPrefs (a JSON file in the data folder), Resources (data files and prefabs
 * registered in code, blank placeholders for art), Screen, SystemInfo, Handheld, CrashReport and
 * Network. The settings come from environment variables, read when asked (see README).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Standin;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		public static string persistentDataPath
		{
			get
			{
				string path = Settings.DataFolder;
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static RuntimePlatform platform
		{
			get { return Settings.Platform; }
		}

		public static NetworkReachability internetReachability
		{
			get { return Device.Online ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; }
		}

		public static string loadedLevelName { get { return Player.LoadedScene; } }

		/// <summary>The scene is built at the end of the frame.</summary>
		public static void LoadLevel(string name) { Player.RequestScene(name); }

		/// <summary>The device's browser opens the address; a sign-in page answers by reopening the app with a link.</summary>
		public static void OpenURL(string url) { Browser.Open(url); }

		public static void Quit() { Player.Quit(); }
	}

	public static class Debug
	{
		public static bool isDebugBuild { get { return Settings.DebugBuild; } }

		static void Write(string level, object message)
		{
			lock (typeof(Debug))
			{
				Console.Out.WriteLine(level + (message == null ? "Null" : message.ToString()));
				Console.Out.Flush();
			}
		}

		public static void Log(object message) { Write("", message); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogError(object message) { Write("Error: ", message); }
		public static void LogException(Exception e) { Write("Exception: ", e); }
	}

	public static class Time
	{
		public static float time { get { return Player.GameTime; } }
		public static float deltaTime { get { return Player.FrameTime; } }
	}

	/// <summary>Keeps the values in a JSON file in the data folder, written at every change.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, JsonElement> values;
		static string loadedFrom;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, JsonElement> Values
		{
			get
			{
				if (values == null || loadedFrom != FilePath)
				{
					loadedFrom = FilePath;
					values = File.Exists(loadedFrom)
						? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(loadedFrom))
						: new Dictionary<string, JsonElement>();
				}
				return values;
			}
		}

		/// <summary>A new process reads the file again.</summary>
		internal static void Forget() { values = null; }

		static void Set(string key, object value)
		{
			Values[key] = JsonSerializer.SerializeToElement(value);
			// Every change is written to the file at once, unlike Unity, which keeps changes in
			// memory until Save is called or the application quits.
			Save();
		}

		public static void Save()
		{
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Values, new JsonSerializerOptions { WriteIndented = true }));
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }

		public static void DeleteKey(string key)
		{
			if (Values.Remove(key)) Save();
		}

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }

		public static int GetInt(string key) { return GetInt(key, 0); }

		public static int GetInt(string key, int defaultValue)
		{
			JsonElement e;
			return Values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.Number ? (int)e.GetDouble() : defaultValue;
		}

		public static float GetFloat(string key) { return GetFloat(key, 0f); }

		public static float GetFloat(string key, float defaultValue)
		{
			JsonElement e;
			return Values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.Number ? (float)e.GetDouble() : defaultValue;
		}

		public static string GetString(string key) { return GetString(key, ""); }

		public static string GetString(string key, string defaultValue)
		{
			JsonElement e;
			return Values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
		}
	}

	public class TextAsset : Object
	{
		readonly byte[] data;

		public TextAsset(byte[] data) { this.data = data; }

		public byte[] bytes { get { return data; } }

		public string text { get { return System.Text.Encoding.UTF8.GetString(data); } }
	}

	/// <summary>
	/// Looks up prefabs that the start registered under a path, then data files shipped in the
	/// game's Resources folder (any extension). Art that is missing is a blank placeholder.
	/// </summary>
	public static class Resources
	{
		static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
		static readonly Dictionary<string, Sprite> placeholders = new Dictionary<string, Sprite>();

		public static string Folder
		{
			get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
		}

		public static void Register(string path, Object asset) { registered[path] = asset; }

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		public static Object Load(string path, Type type)
		{
			Object asset;
			if (registered.TryGetValue(path, out asset) && type.IsInstanceOfType(asset)) return asset;
			// A sprite that is not registered gives a blank 4×4 placeholder, kept per path, unlike
			// Unity, where Resources.Load gives null for a missing asset.
			if (type == typeof(Sprite))
			{
				Sprite sprite;
				if (!placeholders.TryGetValue(path, out sprite))
				{
					sprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.one * 0.5f);
					sprite.name = path;
					placeholders[path] = sprite;
				}
				return sprite;
			}
			string dir = Path.GetDirectoryName(Path.Combine(Folder, path));
			if (Directory.Exists(dir))
			{
				string file = Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault();
				if (file != null && (type == typeof(Object) || type == typeof(TextAsset)))
				{
					return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };
				}
			}
			return null;
		}

		/// <summary>
		/// Only registered assets under the folder are returned, not data files or placeholders,
		/// unlike Unity, which loads every matching asset in that Resources folder.
		/// </summary>
		public static Object[] LoadAll(string path, Type type)
		{
			string prefix = path.TrimEnd('/') + "/";
			return registered.Where(p => p.Key.StartsWith(prefix) && type.IsInstanceOfType(p.Value)).Select(p => p.Value).ToArray();
		}
	}

	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }

	public static class Screen
	{
		/// <summary>
		/// Fixed values that any code may overwrite. In Unity, width and height report the device's
		/// screen and cannot be set.
		/// </summary>
		public static int width = 720;
		public static int height = 1280;
		public static ScreenOrientation orientation = ScreenOrientation.Portrait;
		public static bool autorotateToLandscapeLeft;
		public static bool autorotateToLandscapeRight;
		public static bool autorotateToPortrait = true;
		public static bool autorotateToPortraitUpsideDown;
	}

	public static class SystemInfo
	{
		/// <summary>Stable for a data folder: made once and kept there.</summary>
		public static string deviceUniqueIdentifier
		{
			get
			{
				string file = Path.Combine(Application.persistentDataPath, "device-id");
				if (!File.Exists(file)) File.WriteAllText(file, Guid.NewGuid().ToString("N"));
				return File.ReadAllText(file).Trim();
			}
		}
	}

	public static class Handheld
	{
		public static void Vibrate() { Debug.Log("[device] vibrates"); }
	}

	/// <summary>Crash reports the device kept from earlier runs: the files in the data folder's "crashes" folder.</summary>
	public sealed class CrashReport
	{
		public readonly DateTime time;
		public readonly string text;

		CrashReport(DateTime time, string text)
		{
			this.time = time;
			this.text = text;
		}

		public static CrashReport[] reports
		{
			get
			{
				string dir = Path.Combine(Application.persistentDataPath, "crashes");
				if (!Directory.Exists(dir)) return new CrashReport[0];
				return Directory.GetFiles(dir).OrderBy(f => f)
					.Select(f => new CrashReport(File.GetLastWriteTime(f), File.ReadAllText(f))).ToArray();
			}
		}
	}

	public enum ConnectionTesterStatus { Error = -2, Undetermined = -1, PublicIPIsConnectable = 2 }

	public static class Network
	{
		/// <summary>
		/// Always reports a connectable public address at once, unlike Unity, where the test first
		/// returns Undetermined while it runs.
		/// </summary>
		public static ConnectionTesterStatus TestConnection() { return ConnectionTesterStatus.PublicIPIsConnectable; }
	}
}
