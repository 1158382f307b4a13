/*
 * Stand-in for the engine's object model (UnityEngine): Object with its destroyed-equals-null
 * rule, GameObject with components, activation and lookup, Component, Behaviour and MonoBehaviour
 * with coroutines and Invoke. The lifecycle itself (Awake, OnEnable, Start, Update, ...) is driven
 * by Standin.Player.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Standin;

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		internal readonly int instanceId = ++nextId;
		internal bool destroyed;
		string objectName = "";

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		public int GetInstanceID() { return instanceId; }

		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return !IsNull(o); }

		public override bool Equals(object o) { return this == (o as Object); }

		public override int GetHashCode() { return instanceId; }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		public static void Destroy(Object obj, float delay)
		{
			if (IsNull(obj)) return;
			Player.ScheduleDestroy(obj, delay);
		}

		public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }

		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (IsNull(obj)) return;
			// The allowDestroyingAssets argument is ignored, so any object is destroyed at once.
			// Unity instead refuses to destroy an asset unless that flag is true.
			Player.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			// The root of the target's hierarchy is kept across scene loads even when the target
			// is a child object. Unity only honours DontDestroyOnLoad for root objects, or
			// components on them, and warns otherwise.
			if (go != null) go.transform.root.gameObject.keepOnLoad = true;
		}

		public static Object Instantiate(Object original) { return Player.Clone(original, null, null, null); }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Player.Clone(original, position, rotation, null);
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Player.Clone(original, null, null, null); }

		public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }

		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }

		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in Player.SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsAssignableFrom(typeof(GameObject))) found.Add(go);
				foreach (Component c in go.components)
				{
					if (type.IsInstanceOfType(c) && !c.destroyed) found.Add(c);
				}
			}
			return (Object[])found.ToArray().CastArray(type);
		}
	}

	static class ArrayExtensions
	{
		/// <summary>Builds an array whose element type is the requested one, so callers may cast it.</summary>
		public static Array CastArray(this Object[] items, Type type)
		{
			Array typed = Array.CreateInstance(type, items.Length);
			Array.Copy(items, typed, items.Length);
			return typed;
		}
	}

	public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeFlag = true;
		internal bool inScene;
		internal bool keepOnLoad;
		internal readonly int creationOrder;
		Transform ownTransform;

		public int layer;
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, new Type[0]) { }

		public GameObject(string name, params Type[] componentTypes)
		{
			this.name = name;
			creationOrder = Player.NextCreationOrder();
			bool rect = componentTypes.Contains(typeof(RectTransform));
			ownTransform = rect ? new RectTransform() : new Transform();
			ownTransform.Attach(this);
			components.Add(ownTransform);
			Player.Register(this);
			foreach (Type t in componentTypes)
			{
				if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
			}
		}

		public Transform transform { get { return ownTransform; } }

		public GameObject gameObject { get { return this; } }

		public bool activeSelf { get { return activeFlag; } }

		public bool activeInHierarchy
		{
			get
			{
				if (destroyed || !activeFlag) return false;
				Transform p = ownTransform.parent;
				return p == null || p.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (activeFlag == value || destroyed) return;
			bool was = activeInHierarchy;
			activeFlag = value;
			bool now = activeInHierarchy;
			if (now && !was) Player.Activate(this);
			else if (was && !now) Player.Deactivate(this);
		}

		/// <summary>
		/// A tag that is not defined just compares unequal in this stub. Unity reports an error for
		/// a tag that is not in its tag list.
		/// </summary>
		public bool CompareTag(string t) { return tag == t; }

		internal void ReplaceTransform(Transform replacement)
		{
			int index = components.IndexOf(ownTransform);
			replacement.CopyFrom(ownTransform);
			ownTransform = replacement;
			components[index] = replacement;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			if (type == typeof(RectTransform))
			{
				if (!(ownTransform is RectTransform)) ReplaceTransform(new RectTransform());
				return ownTransform;
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			c.Attach(this);
			components.Add(c);
			Player.ComponentAdded(this, c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			}
			return null;
		}

		public Component GetComponent(string typeName)
		{
			return components.FirstOrDefault(c => c.GetType().Name == typeName && !c.destroyed);
		}

		public T[] GetComponents<T>() { return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray(); }

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> found = new List<T>();
			CollectInChildren(this, found, includeInactive);
			return found.ToArray();
		}

		static void CollectInChildren<T>(GameObject go, List<T> found, bool includeInactive)
		{
			if (!includeInactive && !go.activeInHierarchy && go.inScene) return;
			found.AddRange(go.GetComponents<T>());
			foreach (Transform child in go.transform.children.ToList()) CollectInChildren(child.gameObject, found, includeInactive);
		}

		public T GetComponentInParent<T>()
		{
			// This stub also searches inactive objects on the way up. Unity's GetComponentInParent
			// without includeInactive returns components on active objects only.
			for (Transform t = ownTransform; t != null; t = t.parent)
			{
				T c = t.gameObject.GetComponent<T>();
				if (c != null) return c;
			}
			return default(T);
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }

		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in components.ToList())
			{
				if (c is MonoBehaviour && Player.Send(c, methodName, value)) received = true;
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
			}
		}

		/// <summary>Finds an active object by name, or by a path of names separated by slashes.</summary>
		public static GameObject Find(string name)
		{
			string[] parts = name.Trim('/').Split('/');
			foreach (GameObject go in Player.SceneObjects())
			{
				if (!go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
				Transform t = go.transform;
				bool match = true;
				for (int i = parts.Length - 2; i >= 0 && match; i--)
				{
					t = t.parent;
					match = t != null && t.name == parts[i];
				}
				if (match && (!name.StartsWith("/") || t.parent == null)) return go;
			}
			return null;
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			return Player.SceneObjects().FirstOrDefault(go => go.activeInHierarchy && go.tag == tag);
		}

		/// <summary>A unit-sized object with a collider and a renderer, as the engine's primitives have.</summary>
		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			GameObject go = new GameObject(type.ToString());
			// Only a sphere gets a matching collider here: every other shape gets a BoxCollider,
			// and no MeshFilter is added. Unity gives capsules and cylinders a CapsuleCollider,
			// and planes and quads a MeshCollider.
			if (type == PrimitiveType.Sphere) go.AddComponent<SphereCollider>();
			else go.AddComponent<BoxCollider>();
			go.AddComponent<MeshRenderer>().sharedMaterial = new Material("Standard");
			return go;
		}
	}

	public class Component : Object
	{
		GameObject owner;

		internal virtual void Attach(GameObject go) { owner = go; }

		public GameObject gameObject { get { return owner; } }

		public Transform transform { get { return owner.transform; } }

		public override string name
		{
			get { return owner.name; }
			set { owner.name = value; }
		}

		public string tag
		{
			get { return owner.tag; }
			set { owner.tag = value; }
		}

		public bool CompareTag(string t) { return owner.tag == t; }

		public T GetComponent<T>() { return owner.GetComponent<T>(); }
		public Component GetComponent(Type type) { return owner.GetComponent(type); }
		public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return owner.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return owner.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }

		public void SendMessage(string methodName) { owner.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { owner.SendMessage(methodName, value); }
	}

	public class Behaviour : Component
	{
		internal bool enabledFlag = true;
		internal bool awoken;
		internal bool started;
		internal bool enabledCalled;

		public bool enabled
		{
			get { return enabledFlag; }
			set
			{
				if (enabledFlag == value) return;
				enabledFlag = value;
				Player.EnabledChanged(this);
			}
		}
	}

	public class YieldInstruction
	{
	}

	public class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current { get { return null; } }

		public bool MoveNext() { return keepWaiting; }

		public void Reset() { }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal object waitingFor;
		internal float resumeAt;
		internal int lastStepFrame = -1;
		internal bool finished;
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return Player.StartCoroutine(this, routine, null); }

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Player.FindMethod(GetType(), methodName);
			if (m == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			object[] args = m.GetParameters().Length == 0 ? null : new object[] { value };
			return Player.StartCoroutine(this, (IEnumerator)m.Invoke(this, args), methodName);
		}

		public void StopCoroutine(string methodName) { Player.StopCoroutines(this, c => c.methodName == methodName); }

		public void StopCoroutine(IEnumerator routine) { Player.StopCoroutines(this, c => c.routine == routine); }

		public void StopCoroutine(Coroutine routine) { Player.StopCoroutines(this, c => c == routine); }

		public void Invoke(string methodName, float time) { Player.AddInvoke(this, methodName, time, -1); }

		public void CancelInvoke() { Player.CancelInvokes(this, null); }

		public void CancelInvoke(string methodName) { Player.CancelInvokes(this, methodName); }

		public bool IsInvoking(string methodName) { return Player.IsInvoking(this, methodName); }

		public static void print(object message) { Debug.Log(message); }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) { }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		/// <summary>
		/// The type is dropped and AddComponent never reads this attribute. So, unlike Unity,
		/// adding a script here does not also add the components it requires.
		/// </summary>
		public RequireComponent(Type type) { }
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public abstract class PropertyAttribute : Attribute
	{
	}

	public class RangeAttribute : PropertyAttribute
	{
		public readonly float min;
		public readonly float max;

		public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
	}

	public class TooltipAttribute : PropertyAttribute
	{
		public TooltipAttribute(string tooltip) { }
	}
}
