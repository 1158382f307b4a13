/*
 * Part of the start: builds the objects a scene file would hold: UI elements on a canvas (positions
 * in pixels from the parent's centre) and plain objects in the tank.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

static class Ui
{
	/// <summary>
	/// The root of a screen's UI: it is as large as the screen and its position is the screen's
	/// centre, so a child at (0, 0) sits mid-screen.
	/// </summary>
	public static GameObject Canvas(string name)
	{
		GameObject go = new GameObject(name, typeof(RectTransform));
		RectTransform rt = (RectTransform)go.transform;
		rt.sizeDelta = new Vector2(Screen.width, Screen.height);
		rt.localPosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
		go.AddComponent<Canvas>();
		return go;
	}

	public static GameObject Rect(Transform parent, string name, float x, float y, float w, float h)
	{
		GameObject go = new GameObject(name, typeof(RectTransform));
		RectTransform rt = (RectTransform)go.transform;
		// Passing false keeps the child's local values as given instead of preserving its world
		// place, so the size and position set next are relative to this parent.
		rt.SetParent(parent, false);
		rt.sizeDelta = new Vector2(w, h);
		rt.anchoredPosition = new Vector2(x, y);
		return go;
	}

	public static Image Image(Transform parent, string name, float x, float y, float w, float h, Color color)
	{
		Image image = Rect(parent, name, x, y, w, h).AddComponent<Image>();
		image.color = color;
		return image;
	}

	/// <summary>A panel that blocks the touches behind it.</summary>
	public static GameObject Panel(Transform parent, string name, float x, float y, float w, float h)
	{
		// Black at 60% opacity; the Text helper turns raycastTarget off for its labels, but this
		// image's setting is left unchanged.
		return Image(parent, name, x, y, w, h, new Color(0, 0, 0, 0.6f)).gameObject;
	}

	public static Text Text(Transform parent, string name, float x, float y, float w, float h, string text)
	{
		Text t = Rect(parent, name, x, y, w, h).AddComponent<Text>();
		t.text = text;
		// Labels are laid over buttons and toggles, so a label that caught pointer events could
		// stop them from reaching the control beneath.
		t.raycastTarget = false;
		return t;
	}

	public static Button Button(Transform parent, string name, float x, float y, float w, float h, string label, UnityAction onClick)
	{
		GameObject go = Rect(parent, name, x, y, w, h);
		Button b = go.AddComponent<Button>();
		// The added Image is the graphic the control tints for its states; the toggle and slider
		// helpers below do the same.
		b.targetGraphic = go.AddComponent<Image>();
		if (label != null)
		{
			// The label covers the whole button, centred on it.
			Text(go.transform, "Label", 0, 0, w, h, label);
		}
		if (onClick != null)
		{
			b.onClick.AddListener(onClick);
		}
		return b;
	}

	public static Toggle Toggle(Transform parent, string name, float x, float y, float w, float h, string label)
	{
		GameObject go = Rect(parent, name, x, y, w, h);
		Toggle t = go.AddComponent<Toggle>();
		t.targetGraphic = go.AddComponent<Image>();
		Text(go.transform, "Label", 0, 0, w, h, label);
		return t;
	}

	public static Slider Slider(Transform parent, string name, float x, float y, float w, float h, float min, float max)
	{
		GameObject go = Rect(parent, name, x, y, w, h);
		Slider s = go.AddComponent<Slider>();
		s.targetGraphic = go.AddComponent<Image>();
		s.minValue = min;
		s.maxValue = max;
		// The slider's value can only be a whole number between min and max.
		s.wholeNumbers = true;
		return s;
	}

	/// <summary>A listener for one kind of pointer event, as an Event Trigger component holds it.</summary>
	public static void OnEvent(GameObject go, EventTriggerType type, UnityAction action)
	{
		// Reusing an existing trigger means repeated calls on one object put all their entries on
		// a single component.
		EventTrigger trigger = go.GetComponent<EventTrigger>() ?? go.AddComponent<EventTrigger>();
		EventTrigger.Entry entry = new EventTrigger.Entry { eventID = type };
		// The pointer event data is dropped, because the action takes no arguments.
		entry.callback.AddListener(data => action());
		trigger.triggers.Add(entry);
	}

	/// <summary>Marks the element and everything in it as part of a popup.</summary>
	public static void TagTree(GameObject go, string tag)
	{
		// Tags the element, then its children and their children depth-first; anything added to
		// the tree later keeps its own tag.
		go.tag = tag;
		foreach (Transform child in go.transform)
		{
			TagTree(child.gameObject, tag);
		}
	}

	public static GameObject Object(string name, Transform parent, Vector3 position)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
		{
			// With no parent the object stays at the scene root, where its local position is also
			// its world position.
			go.transform.SetParent(parent, false);
		}
		go.transform.localPosition = position;
		return go;
	}

	/// <summary>A solid placeholder picture in one colour (the art is not part of the game's code).</summary>
	public static Texture2D Placeholder(int w, int h, Color color)
	{
		Texture2D t = new Texture2D(w, h, TextureFormat.ARGB32, false);
		// One colour entry per pixel, w × h in all; the texture has no mipmaps, so only level 0 is
		// filled before Apply.
		Color[] pixels = new Color[w * h];
		for (int i = 0; i < pixels.Length; i++)
		{
			pixels[i] = color;
		}
		t.SetPixels(pixels, 0);
		t.Apply();
		return t;
	}

	public static MeshRenderer Renderer(GameObject go, Color color, params string[] extraProperties)
	{
		MeshRenderer r = go.AddComponent<MeshRenderer>();
		// Each call makes a new material, so changing one renderer's colour leaves other renderers
		// alone.
		r.sharedMaterial = new Material("Standard", extraProperties);
		r.sharedMaterial.color = color;
		return r;
	}

	public static BoxCollider Box(GameObject go, Vector3 size, bool trigger)
	{
		BoxCollider c = go.AddComponent<BoxCollider>();
		c.size = size;
		// A trigger collider reports overlaps but does not push other colliders away.
		c.isTrigger = trigger;
		return c;
	}

	public static void Kinematic(GameObject go)
	{
		// A kinematic body is moved by code, not by forces or gravity.
		go.AddComponent<Rigidbody>().isKinematic = true;
	}
}
