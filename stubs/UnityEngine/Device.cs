/*
 * Stand-in for the device the game runs on and for the renderer: it turns device commands (taps,
 * drags, holds, shakes, UI clicks, app links, album picks, the network going off and on, waiting,
 * pausing, quitting) into the input and messages the engine delivers, and `show` prints what the
 * screen shows as text: each visible object with its screen position, and the content of texts,
 * buttons, toggles, sliders and pictures.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Standin
{
	public static class Device
	{
		static readonly CultureInfo inv = CultureInfo.InvariantCulture;

		/// <summary>Whether the device has a network; without one, web requests fail.</summary>
		public static volatile bool Online = true;

		static float F(string s) { return float.Parse(s, inv); }

		static Input.FrameState Finger(Vector2 at, Vector2 delta, TouchPhase phase)
		{
			Input.FrameState f = new Input.FrameState();
			f.touches.Add(new Touch { fingerId = 0, position = at, deltaPosition = delta, phase = phase, tapCount = 1 });
			return f;
		}

		/// <summary>Plays the queued input, one frame each, then one more frame.</summary>
		static void Play()
		{
			while (Input.Pending > 0) Player.Frame();
			Player.Frame();
		}

		public static void Tap(float x, float y)
		{
			Vector2 p = new Vector2(x, y);
			Input.Enqueue(Finger(p, Vector2.zero, TouchPhase.Began));
			Input.Enqueue(Finger(p, Vector2.zero, TouchPhase.Ended));
			Play();
		}

		/// <summary>The finger goes down, waits a frame, moves to the end over the given time, stays there a while, and lifts.</summary>
		public static void Drag(Vector2 from, Vector2 to, float seconds, float holdSeconds)
		{
			int steps = Math.Max(2, (int)Math.Round(seconds / Player.FrameTime));
			Input.Enqueue(Finger(from, Vector2.zero, TouchPhase.Began));
			Input.Enqueue(Finger(from, Vector2.zero, TouchPhase.Stationary));
			Vector2 last = from;
			for (int i = 1; i <= steps; i++)
			{
				Vector2 p = Vector2.Lerp(from, to, (float)i / steps);
				Input.Enqueue(Finger(p, p - last, TouchPhase.Moved));
				last = p;
			}
			for (int i = 0; i < (int)Math.Round(holdSeconds / Player.FrameTime); i++) Input.Enqueue(Finger(to, Vector2.zero, TouchPhase.Stationary));
			Input.Enqueue(Finger(to, Vector2.zero, TouchPhase.Ended));
			Play();
		}

		public static void Hold(float x, float y, float seconds)
		{
			Vector2 p = new Vector2(x, y);
			Input.Enqueue(Finger(p, Vector2.zero, TouchPhase.Began));
			for (int i = 0; i < (int)Math.Round(seconds / Player.FrameTime); i++) Input.Enqueue(Finger(p, Vector2.zero, TouchPhase.Stationary));
			Input.Enqueue(Finger(p, Vector2.zero, TouchPhase.Ended));
			Play();
		}

		/// <summary>Two fingers move apart (a positive change) or together, over half a second.</summary>
		public static void Pinch(float x, float y, float change)
		{
			int steps = 15;
			float start = 200, end = Math.Max(20, 200 + change);
			for (int i = 0; i <= steps; i++)
			{
				float gap = start + (end - start) * i / steps, before = start + (end - start) * Math.Max(0, i - 1) / steps;
				TouchPhase phase = i == 0 ? TouchPhase.Began : TouchPhase.Moved;
				Input.FrameState f = new Input.FrameState();
				f.touches.Add(new Touch { fingerId = 0, position = new Vector2(x - gap / 2, y), deltaPosition = new Vector2(-(gap - before) / 2, 0), phase = phase });
				f.touches.Add(new Touch { fingerId = 1, position = new Vector2(x + gap / 2, y), deltaPosition = new Vector2((gap - before) / 2, 0), phase = phase });
				Input.Enqueue(f);
			}
			Play();
		}

		/// <summary>The device is shaken left and right for a second.</summary>
		public static void Shake()
		{
			for (int i = 0; i < 30; i++)
			{
				Input.FrameState f = new Input.FrameState();
				f.acceleration = new Vector3(i % 6 < 3 ? 2.5f : -2.5f, -1, 0);
				f.userAcceleration = new Vector3(i % 6 < 3 ? 3f : -3f, 0, 0);
				Input.Enqueue(f);
			}
			Play();
		}

		static GameObject Named(string name)
		{
			return Player.SceneObjects().FirstOrDefault(o => o.activeInHierarchy && o.name == name);
		}

		/// <summary>Runs one device command; false when the app has quit.</summary>
		public static bool Execute(string line)
		{
			bool running = true;
			Player.OnMainThread(() => running = Run(line));
			return running;
		}

		static bool Run(string line)
		{
			string[] a = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (a.Length == 0 || a[0].StartsWith("#")) return true;
			GameObject target;
			switch (a[0])
			{
				case "tap": Tap(F(a[1]), F(a[2])); break;
				case "drag": Drag(new Vector2(F(a[1]), F(a[2])), new Vector2(F(a[3]), F(a[4])), a.Length > 5 ? F(a[5]) : 0.2f, a.Length > 6 ? F(a[6]) : 0f); break;
				case "hold": Hold(F(a[1]), F(a[2]), F(a[3])); break;
				case "pinch": Pinch(F(a[1]), F(a[2]), F(a[3])); break;
				case "shake": Shake(); break;
				case "rotate":
					bool landscape = a[1] == "landscape";
					Screen.orientation = landscape ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait;
					// Unlike Unity, where Screen.width and Screen.height are read-only and follow
					// the orientation by themselves, this stub swaps the two sizes by hand, and
					// only when the current aspect disagrees with the requested orientation.
					if ((Screen.width > Screen.height) != landscape)
					{
						int w = Screen.width;
						Screen.width = Screen.height;
						Screen.height = w;
					}
					Player.Frame();
					break;
				case "wait": Player.RunSeconds(F(a[1])); break;
				case "click":
					target = Named(string.Join(" ", a.Skip(1)));
					if (target == null || target.GetComponent<Selectable>() == null) Console.WriteLine("[device] no control named " + string.Join(" ", a.Skip(1)) + " on screen");
					else EventSystem.Click(target);
					Player.Frame();
					break;
				case "toggle":
				case "slider":
					string control = string.Join(" ", a.Skip(1).Take(a.Length - 2));
					target = Named(control);
					if (target == null) Console.WriteLine("[device] no control named " + control + " on screen");
					else if (a[0] == "toggle" && target.GetComponent<Toggle>() != null) target.GetComponent<Toggle>().isOn = a[a.Length - 1] == "on";
					else if (a[0] == "slider" && target.GetComponent<Slider>() != null) target.GetComponent<Slider>().value = F(a[a.Length - 1]);
					Player.Frame();
					break;
				case "send":
					Player.UnitySendMessage(a[1], a[2], a.Length > 3 ? string.Join(" ", a.Skip(3)) : "");
					Player.Frame();
					break;
				case "album":
					Prime31.EtceteraAndroid.Pick(string.Join(" ", a.Skip(1)));
					Player.Frame();
					break;
				case "network":
					Online = a[1] == "on";
					Player.Frame();
					break;
				case "pause": Player.Broadcast("OnApplicationPause", true); break;
				case "resume":
					Player.Broadcast("OnApplicationPause", false);
					Player.Frame();
					break;
				case "quit":
					return false;
				case "show": Console.Write(Show()); break;
				default: Console.WriteLine("[device] unknown command: " + a[0]); break;
			}
			return true;
		}

		static string PathOf(Transform t)
		{
			return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
		}

		static string Describe(GameObject go)
		{
			Button button = go.GetComponent<Button>();
			Toggle toggle = go.GetComponent<Toggle>();
			Slider slider = go.GetComponent<Slider>();
			Text text = go.GetComponent<Text>();
			string off = go.GetComponent<Selectable>() != null && !go.GetComponent<Selectable>().interactable ? " (disabled)" : "";
			if (button != null)
			{
				string labels = string.Join(" | ", go.GetComponentsInChildren<Text>().Where(t => t.enabled && t.text != "").Select(t => t.text.Replace("\n", "\\n")));
				return "button" + (labels != "" ? " \"" + labels + "\"" : "") + off;
			}
			if (toggle != null)
			{
				Text label = go.GetComponentInChildren<Text>();
				return "toggle" + (label != null && label.text != "" ? " \"" + label.text + "\"" : "") + " " + (toggle.isOn ? "on" : "off") + off;
			}
			if (slider != null) return "slider " + slider.value.ToString(inv) + off;
			if (text != null && text.enabled)
			{
				if (go.GetComponentInParent<Selectable>() != null) return null;
				return "text \"" + text.text.Replace("\n", "\\n") + "\"";
			}
			if (go.GetComponent<Graphic>() != null && go.GetComponent<Graphic>().enabled) return "image";
			GUITexture picture = go.GetComponent<GUITexture>();
			if (picture != null && picture.enabled) return string.Format(inv, "picture colour ({0:F1}, {1:F1}, {2:F1}, {3:F1})", picture.color.r, picture.color.g, picture.color.b, picture.color.a);
			if (go.transform is RectTransform) return null;
			MonoBehaviour script = go.GetComponents<MonoBehaviour>().FirstOrDefault(m => m.GetType().Assembly != typeof(MonoBehaviour).Assembly);
			Renderer r = go.GetComponentsInChildren<Renderer>().FirstOrDefault(x => x.enabled);
			Renderer own = go.GetComponent<Renderer>();
			if (script == null && own != null && own.enabled && own.sharedMaterial != null && own.sharedMaterial.mainTexture != null)
			{
				return string.Format(inv, "picture {0}x{1}", own.sharedMaterial.mainTexture.width, own.sharedMaterial.mainTexture.height);
			}
			if (script == null || r == null) return null;
			Color c = r.sharedMaterial == null ? Color.white : r.sharedMaterial.color;
			Animator animator = go.GetComponent<Animator>();
			string playing = animator == null ? "" : " playing " + animator.GetCurrentAnimatorStateInfo(0).stateName;
			return script.GetType().Name + (c == Color.white ? "" : string.Format(inv, " colour ({0:F1}, {1:F1}, {2:F1})", c.r, c.g, c.b)) + playing;
		}

		/// <summary>What the screen shows, one line an object: position in pixels from the bottom-left corner, path, content.</summary>
		public static string Show()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("== screen " + Screen.width + "x" + Screen.height + ", scene " + Player.LoadedScene + ", game time " + Player.GameTime.ToString("F1", inv) + " s");
			Camera cam = Camera.main;
			foreach (GameObject go in Player.SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				string what = Describe(go);
				if (what == null) continue;
				Vector3 p;
				if (go.transform is RectTransform) p = ((RectTransform)go.transform).ScreenRect.center;
				else if (go.GetComponent<GUITexture>() != null) p = new Vector3(go.transform.position.x * Screen.width, go.transform.position.y * Screen.height, 1);
				else if (cam != null) p = cam.WorldToScreenPoint(go.transform.position);
				else continue;
				if (!(go.transform is RectTransform) && go.GetComponent<GUITexture>() == null && (p.z <= 0 || p.x < 0 || p.y < 0 || p.x > Screen.width || p.y > Screen.height)) continue;
				sb.AppendLine(string.Format(inv, "({0,4:F0},{1,5:F0}) {2}: {3}", p.x, p.y, PathOf(go.transform), what));
			}
			return sb.ToString();
		}
	}
}
