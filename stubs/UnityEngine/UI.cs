/*
 * Stand-in for the engine's UI controls (UnityEngine.UI, UnityEngine.Events and
 * UnityEngine.EventSystems): texts, images, buttons, toggles and sliders on a screen-space
 * canvas, their events, and the event system that finds the control under the finger and sends
 * it pointer, click and drag events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase
	{
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener(UnityAction call) { listeners.Add(call); }
		public void RemoveListener(UnityAction call) { listeners.Remove(call); }
		public void RemoveAllListeners() { listeners.Clear(); }

		public void Invoke()
		{
			foreach (UnityAction a in listeners.ToList()) a();
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }
		public void RemoveAllListeners() { listeners.Clear(); }

		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> a in listeners.ToList()) a(arg0);
		}
	}
}

namespace UnityEngine
{
	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;

	/// <summary>Something drawn on the canvas; the event system finds it under the finger when raycastTarget is on.</summary>
	public abstract class Graphic : Behaviour
	{
		public Color color = Color.white;
		public bool raycastTarget = true;
	}

	public class Text : Graphic
	{
		public string text = "";
	}

	public class Image : Graphic
	{
		public Sprite sprite;
	}

	public class RawImage : Graphic
	{
		public Texture texture;
	}

	public class Selectable : Behaviour
	{
		public bool interactable = true;
		public Graphic targetGraphic;

		public bool IsInteractable() { return interactable && enabled; }
	}

	public class Button : Selectable
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent
		{
		}

		public ButtonClickedEvent onClick = new ButtonClickedEvent();

		internal void Press()
		{
			if (IsInteractable()) onClick.Invoke();
		}
	}

	public class Toggle : Selectable
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool>
		{
		}

		public ToggleEvent onValueChanged = new ToggleEvent();
		public ToggleGroup group;
		bool on;

		public bool isOn
		{
			get { return on; }
			set
			{
				if (on == value) return;
				on = value;
				if (on && group != null) group.TurnOffAllBut(this);
				onValueChanged.Invoke(on);
			}
		}
	}

	/// <summary>Of the toggles in a group, turning one on turns the others off.</summary>
	public class ToggleGroup : Behaviour
	{
		internal void TurnOffAllBut(Toggle on)
		{
			foreach (Toggle t in FindObjectsOfType<Toggle>())
			{
				if (t.group == this && t != on) t.isOn = false;
			}
		}
	}

	public class Slider : Selectable
	{
		[Serializable]
		public class SliderEvent : UnityEvent<float>
		{
		}

		public SliderEvent onValueChanged = new SliderEvent();
		public float minValue;
		public float maxValue = 1f;
		public bool wholeNumbers;
		float current;

		public float value
		{
			get { return current; }
			set
			{
				float v = Mathf.Clamp(value, minValue, maxValue);
				if (wholeNumbers) v = Mathf.Round(v);
				if (v == current) return;
				current = v;
				onValueChanged.Invoke(current);
			}
		}
	}

	/// <summary>Lays its active children out from its top edge downward, each as tall as it is.</summary>
	public class VerticalLayoutGroup : MonoBehaviour
	{
		public float spacing;

		void LateUpdate()
		{
			RectTransform box = transform as RectTransform;
			float y = box.sizeDelta.y / 2;
			foreach (Transform child in transform)
			{
				RectTransform rt = child as RectTransform;
				if (rt == null || !child.gameObject.activeSelf) continue;
				rt.anchoredPosition = new Vector2(0, y - rt.sizeDelta.y / 2);
				y -= rt.sizeDelta.y + spacing;
			}
		}
	}

	/// <summary>The root of a UI: on the screen, or in the world (its elements then stand where the camera sees them).</summary>
	public class Canvas : Behaviour
	{
		public RenderMode renderMode = RenderMode.ScreenSpaceOverlay;
	}
}

namespace UnityEngine.EventSystems
{
	using UnityEngine.Events;
	using UnityEngine.UI;

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public Vector2 position;
		public Vector2 delta;

		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
	}

	public struct RaycastResult
	{
		public GameObject gameObject;
		public float distance;
	}

	public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick, Drag, Drop, Scroll, UpdateSelected, Select, Deselect, Move, InitializePotentialDrag, BeginDrag, EndDrag, Submit, Cancel }

	/// <summary>Calls its entries' callbacks when the event system sends it the matching pointer event.</summary>
	public class EventTrigger : MonoBehaviour
	{
		[Serializable]
		public class TriggerEvent : UnityEvent<BaseEventData>
		{
		}

		[Serializable]
		public class Entry
		{
			public EventTriggerType eventID = EventTriggerType.PointerClick;
			public TriggerEvent callback = new TriggerEvent();
		}

		public List<Entry> triggers = new List<Entry>();

		internal void Fire(EventTriggerType type, BaseEventData data)
		{
			foreach (Entry e in triggers.Where(e => e.eventID == type).ToList()) e.callback.Invoke(data);
		}
	}

	public class EventSystem : Behaviour
	{
		public static EventSystem current
		{
			get { return FindObjectOfType<EventSystem>(); }
		}

		public GameObject currentSelectedGameObject { get; private set; }

		GameObject pressed;
		bool dragging;
		Vector2 pressPosition;

		/// <summary>Every UI graphic under the point that takes raycasts, the topmost first.</summary>
		internal static List<Graphic> GraphicsAt(Vector2 position)
		{
			List<Graphic> hits = new List<Graphic>();
			foreach (GameObject root in Standin.Player.SceneObjects().Where(o => o.transform.parent == null))
			{
				foreach (Graphic g in root.GetComponentsInChildren<Graphic>())
				{
					RectTransform rt = g.transform as RectTransform;
					if (g.enabled && g.raycastTarget && rt != null && g.gameObject.layer != Physics.IgnoreRaycastLayer && rt.ScreenRect.Contains(position)) hits.Add(g);
				}
			}
			hits.Reverse();
			// Screen-space overlay canvases are drawn over world-space ones and take the touch first.
			return hits.OrderBy(g => g.GetComponentInParent<Canvas>() is Canvas c && c.renderMode == RenderMode.WorldSpace).ToList();
		}

		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.AddRange(GraphicsAt(eventData.position).Select(g => new RaycastResult { gameObject = g.gameObject }));
		}

		public bool IsPointerOverGameObject() { return IsPointerOverGameObject(-1); }

		public bool IsPointerOverGameObject(int pointerId)
		{
			Vector2 p = Input.touchCount > 0 ? Input.GetTouch(0).position : (Vector2)Input.mousePosition;
			return GraphicsAt(p).Count > 0;
		}

		/// <summary>The nearest object from the graphic upward that handles the event.</summary>
		static GameObject Handler(Graphic hit, Func<GameObject, bool> handles)
		{
			for (Transform t = hit == null ? null : hit.transform; t != null; t = t.parent)
			{
				if (handles(t.gameObject)) return t.gameObject;
			}
			return null;
		}

		static bool Pressable(GameObject go)
		{
			Selectable s = go.GetComponent<Selectable>();
			EventTrigger e = go.GetComponent<EventTrigger>();
			return (s != null && s.enabled) || (e != null && e.enabled);
		}

		static void Fire(GameObject go, EventTriggerType type, Vector2 position)
		{
			EventTrigger trigger = go == null ? null : go.GetComponent<EventTrigger>();
			if (trigger != null && trigger.enabled) trigger.Fire(type, new PointerEventData(current) { position = position });
		}

		/// <summary>Sends the UI events for the first finger in this frame.</summary>
		internal void Process(Touch touch)
		{
			if (touch.phase == TouchPhase.Began)
			{
				Graphic top = GraphicsAt(touch.position).FirstOrDefault();
				pressed = Handler(top, Pressable);
				dragging = false;
				pressPosition = touch.position;
				Selectable s = pressed == null ? null : pressed.GetComponent<Selectable>();
				currentSelectedGameObject = s != null && s.IsInteractable() ? pressed : null;
				Fire(pressed, EventTriggerType.PointerDown, touch.position);
			}
			else if (touch.phase == TouchPhase.Moved && pressed != null)
			{
				if (!dragging && (touch.position - pressPosition).magnitude > 10f)
				{
					dragging = true;
					Fire(pressed, EventTriggerType.BeginDrag, touch.position);
				}
				if (dragging) Fire(pressed, EventTriggerType.Drag, touch.position);
			}
			else if ((touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) && pressed != null)
			{
				GameObject target = pressed;
				pressed = null;
				Fire(target, EventTriggerType.PointerUp, touch.position);
				if (dragging)
				{
					Fire(target, EventTriggerType.EndDrag, touch.position);
					return;
				}
				if (Handler(GraphicsAt(touch.position).FirstOrDefault(), g => g == target) == null) return;
				Click(target);
			}
		}

		/// <summary>What a click does to a control: a button runs its listeners, a toggle flips.</summary>
		internal static void Click(GameObject target)
		{
			Button b = target.GetComponent<Button>();
			if (b != null) b.Press();
			Toggle t = target.GetComponent<Toggle>();
			if (t != null && t.IsInteractable()) t.isOn = !t.isOn;
			Fire(target, EventTriggerType.PointerClick, Vector2.zero);
		}
	}
}
