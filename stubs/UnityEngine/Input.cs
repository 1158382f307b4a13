/*
 * Stand-in for the device's input (UnityEngine.Input): touches, the mouse buttons that mirror the
 * first touch, acceleration and the gyroscope. Standin.Device queues what the finger and the
 * device do, one frame at a time; each frame the UI under the finger receives its pointer events.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public TouchPhase phase;
		public int tapCount;
	}

	public class Gyroscope
	{
		public bool enabled;
		public Vector3 userAcceleration;
	}

	public static class Input
	{
		/// <summary>What the device reports in one frame.</summary>
		public class FrameState
		{
			public List<Touch> touches = new List<Touch>();
			public Vector3 acceleration = new Vector3(0, -1, 0);
			public Vector3 userAcceleration = Vector3.zero;
		}

		static readonly Queue<FrameState> queued = new Queue<FrameState>();
		static FrameState current = new FrameState();
		static readonly Gyroscope gyroscope = new Gyroscope();
		static Vector3 lastMouse;

		/// <summary>Frames of input waiting to be played, one per frame.</summary>
		public static int Pending { get { return queued.Count; } }

		public static void Enqueue(FrameState frame) { queued.Enqueue(frame); }

		internal static void Clear()
		{
			queued.Clear();
			current = new FrameState();
		}

		internal static void BeginFrame()
		{
			current = queued.Count > 0 ? queued.Dequeue() : new FrameState();
			gyroscope.userAcceleration = current.userAcceleration;
			if (current.touches.Count > 0) lastMouse = current.touches[0].position;
			if (EventSystem.current != null && current.touches.Count > 0) EventSystem.current.Process(current.touches[0]);
			if (current.touches.Count > 0 && current.touches[0].phase == TouchPhase.Began) SendMouseDown(current.touches[0].position);
		}

		/// <summary>OnMouseDown goes to the topmost GUI texture under the finger, else to the first collider the camera's ray hits.</summary>
		static void SendMouseDown(Vector2 position)
		{
			GameObject target = null;
			foreach (GUITexture g in Object.FindObjectsOfType<GUITexture>())
			{
				if (g.enabled && g.HitTest(position)) target = g.gameObject;
			}
			if (target == null && Camera.main != null)
			{
				RaycastHit[] hits = Physics.RaycastAll(Camera.main.ScreenPointToRay(position), 1000f);
				if (hits.Length > 0) target = hits[0].collider.gameObject;
			}
			if (target == null) return;
			foreach (Component c in target.components.ToList())
			{
				if (c is MonoBehaviour && ((MonoBehaviour)c).enabled) Standin.Player.Send(c, "OnMouseDown", null);
			}
		}

		internal static void EndFrame() { }

		public static int touchCount { get { return current.touches.Count; } }

		public static Touch[] touches { get { return current.touches.ToArray(); } }

		public static Touch GetTouch(int index) { return current.touches[index]; }

		public static Vector3 mousePosition { get { return lastMouse; } }

		static bool FirstTouchIs(params TouchPhase[] phases)
		{
			return current.touches.Count > 0 && phases.Contains(current.touches[0].phase);
		}

		public static bool GetMouseButtonDown(int button) { return button == 0 && FirstTouchIs(TouchPhase.Began); }

		public static bool GetMouseButtonUp(int button) { return button == 0 && FirstTouchIs(TouchPhase.Ended, TouchPhase.Canceled); }

		public static bool GetMouseButton(int button)
		{
			return button == 0 && FirstTouchIs(TouchPhase.Began, TouchPhase.Moved, TouchPhase.Stationary);
		}

		public static Vector3 acceleration { get { return current.acceleration; } }

		public static Gyroscope gyro { get { return gyroscope; } }
	}
}
