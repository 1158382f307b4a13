/*
 * Stand-in for the engine's player loop (the part of UnityEngine that hosts the scripts): scenes
 * built in code, object lifecycle (Awake, OnEnable, Start, Update, LateUpdate, OnDisable,
 * OnDestroy, OnApplicationPause, OnApplicationQuit), coroutines, Invoke, cloning of prefabs, a
 * main-thread queue for callbacks from other threads, and a fixed game-time step per frame.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Standin
{
	public static class Player
	{
		/// <summary>Game time that passes in one frame.</summary>
		public const float FrameTime = 1f / 30f;

		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
		static readonly List<KeyValuePair<float, Object>> destroyQueue = new List<KeyValuePair<float, Object>>();
		static readonly ConcurrentQueue<Action> mainQueue = new ConcurrentQueue<Action>();
		static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();
		static readonly List<Behaviour> deferredAwake = new List<Behaviour>();
		static readonly MainThreadScheduler scheduler = new MainThreadScheduler();
		static Task frameTask;
		static int creationCounter;
		static int pendingIO;
		static bool buildingAssets;
		static bool loadingScene;
		static string pendingScene;
		static Thread mainThread;

		public static int FrameCount { get; private set; }
		public static float GameTime { get; private set; }
		public static string LoadedScene { get; private set; } = "";

		/// <summary>Objects the frame must update, in the order they were made.</summary>
		internal static List<GameObject> SceneObjects() { return objects.Where(o => !o.destroyed).ToList(); }

		internal static int NextCreationOrder() { return ++creationCounter; }

		/// <summary>Runs the action with every object it makes kept out of the scene, as prefabs are.</summary>
		public static T BuildAsset<T>(Func<T> build)
		{
			bool was = buildingAssets;
			buildingAssets = true;
			try { return build(); }
			finally { buildingAssets = was; }
		}

		public static void RegisterScene(string name, Action build) { sceneBuilders[name] = build; }

		/// <summary>Forgets every object, coroutine and queued call, as a new process would start.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects.ToList())
			{
				go.destroyed = true;
				foreach (Component c in go.components) c.destroyed = true;
			}
			objects.Clear();
			coroutines.Clear();
			invokes.Clear();
			destroyQueue.Clear();
			deferredAwake.Clear();
			while (mainQueue.TryDequeue(out _)) { }
			lock (answers) answers.Clear();
			Input.Clear();
			Physics.Clear();
			PlayerPrefs.Forget();
			Screen.orientation = ScreenOrientation.Portrait;
			Screen.width = 720;
			Screen.height = 1280;
			Facebook.Unity.FB.initialized = false;
			Prime31.EtceteraAndroid.choosing = false;
			AdBuddizBinding.videoFetched = false;
			Trackers.GoogleFitActivity.connected = false;
			FrameCount = 0;
			GameTime = 0;
			LoadedScene = "";
			pendingScene = null;
			mainThread = Thread.CurrentThread;
		}

		internal static void Register(GameObject go)
		{
			if (buildingAssets) return;
			go.inScene = true;
			objects.Add(go);
		}

		// ---------------------------------------------------------------- scenes

		public static void LoadScene(string name)
		{
			if (!sceneBuilders.ContainsKey(name)) throw new ArgumentException("No scene named " + name);
			foreach (GameObject go in SceneObjects().Where(o => o.transform.parent == null && !o.keepOnLoad))
			{
				DestroyNow(go);
			}
			LoadedScene = name;
			loadingScene = true;
			try { sceneBuilders[name](); }
			finally { loadingScene = false; }
			List<Behaviour> awake = deferredAwake.ToList();
			deferredAwake.Clear();
			foreach (Behaviour b in awake)
			{
				if (!b.destroyed && b.gameObject.activeInHierarchy) Wake(b);
			}
		}

		internal static void RequestScene(string name) { pendingScene = name; }

		// ---------------------------------------------------------------- lifecycle

		internal static void ComponentAdded(GameObject go, Component c)
		{
			Behaviour b = c as Behaviour;
			if (b == null || !go.inScene) return;
			if (loadingScene) deferredAwake.Add(b);
			else if (go.activeInHierarchy) Wake(b);
		}

		static void Wake(Behaviour b)
		{
			if (!b.awoken)
			{
				b.awoken = true;
				Call(b, "Awake");
			}
			if (b.enabledFlag && !b.enabledCalled && !b.destroyed && b.gameObject.activeInHierarchy)
			{
				b.enabledCalled = true;
				Call(b, "OnEnable");
			}
		}

		internal static void Activate(GameObject go)
		{
			if (!go.inScene) return;
			if (loadingScene)
			{
				foreach (Behaviour b in go.GetComponentsInChildren<Behaviour>(true)) if (!deferredAwake.Contains(b)) deferredAwake.Add(b);
				return;
			}
			foreach (Component c in go.components.ToList())
			{
				if (c is Behaviour) Wake((Behaviour)c);
			}
			foreach (Transform child in go.transform.children.ToList())
			{
				if (child.gameObject.activeSelf) Activate(child.gameObject);
			}
		}

		internal static void Deactivate(GameObject go)
		{
			if (!go.inScene) return;
			foreach (Component c in go.components.ToList())
			{
				Behaviour b = c as Behaviour;
				if (b != null && b.enabledCalled)
				{
					b.enabledCalled = false;
					Call(b, "OnDisable");
				}
				if (c is MonoBehaviour) StopCoroutines((MonoBehaviour)c, x => true);
			}
			foreach (Transform child in go.transform.children.ToList())
			{
				if (child.gameObject.activeSelf) Deactivate(child.gameObject);
			}
		}

		internal static void Reparented(GameObject go, bool wasActive)
		{
			bool now = go.activeInHierarchy;
			if (now && !wasActive) Activate(go);
			else if (wasActive && !now) Deactivate(go);
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (!b.gameObject.inScene || !b.gameObject.activeInHierarchy || !b.awoken) return;
			if (b.enabledFlag && !b.enabledCalled)
			{
				b.enabledCalled = true;
				Call(b, "OnEnable");
			}
			else if (!b.enabledFlag && b.enabledCalled)
			{
				b.enabledCalled = false;
				Call(b, "OnDisable");
			}
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			destroyQueue.Add(new KeyValuePair<float, Object>(GameTime + delay, obj));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				if (go.activeInHierarchy) Deactivate(go);
				DestroyTree(go);
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
				return;
			}
			Component c = obj as Component;
			if (c != null)
			{
				Behaviour b = c as Behaviour;
				if (b != null && b.enabledCalled)
				{
					b.enabledCalled = false;
					Call(b, "OnDisable");
				}
				if (b != null && b.awoken) Call(b, "OnDestroy");
				if (c is MonoBehaviour) StopCoroutines((MonoBehaviour)c, x => true);
				c.gameObject.components.Remove(c);
			}
			obj.destroyed = true;
		}

		static void DestroyTree(GameObject go)
		{
			foreach (Transform child in go.transform.children.ToList()) DestroyTree(child.gameObject);
			foreach (Component c in go.components.ToList())
			{
				Behaviour b = c as Behaviour;
				if (b != null && b.awoken) Call(b, "OnDestroy");
				if (c is MonoBehaviour) StopCoroutines((MonoBehaviour)c, x => true);
				c.destroyed = true;
			}
			go.destroyed = true;
			objects.Remove(go);
		}

		// ---------------------------------------------------------------- messages

		internal static MethodInfo FindMethod(Type type, string name)
		{
			string key = type.FullName + "." + name;
			MethodInfo found;
			lock (methodCache)
			{
				if (methodCache.TryGetValue(key, out found)) return found;
			}
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
			{
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
			}
			lock (methodCache)
			{
				methodCache[key] = found;
			}
			return found;
		}

		/// <summary>Calls the named message on a script, passing the argument when it takes one.</summary>
		internal static bool Send(Component c, string name, object arg)
		{
			MethodInfo m = FindMethod(c.GetType(), name);
			if (m == null) return false;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = ps.Length == 0 ? null : new object[] { ConvertArg(arg, ps[0].ParameterType) };
			try
			{
				object result = m.Invoke(c, args);
				if (result is IEnumerator && c is MonoBehaviour) StartCoroutine((MonoBehaviour)c, (IEnumerator)result, name);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
			return true;
		}

		static object ConvertArg(object arg, Type type)
		{
			if (arg == null || type.IsInstanceOfType(arg)) return arg;
			return Convert.ChangeType(arg, type, System.Globalization.CultureInfo.InvariantCulture);
		}

		static void Call(Component c, string name) { Send(c, name, null); }

		/// <summary>What a native plugin or the OS does to reach a script: a message to a named object, on the main thread.</summary>
		public static void UnitySendMessage(string objectName, string methodName, string argument)
		{
			Post(() =>
			{
				GameObject go = GameObject.Find(objectName);
				if (go == null) Debug.LogWarning("UnitySendMessage: no object named " + objectName);
				else go.SendMessage(methodName, argument);
			});
		}

		/// <summary>Broadcasts a message to every active script in the scene.</summary>
		public static void Broadcast(string name, object arg)
		{
			foreach (GameObject go in SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components.ToList())
				{
					if (c is MonoBehaviour && ((MonoBehaviour)c).enabled && !c.destroyed) Send(c, name, arg);
				}
			}
		}

		/// <summary>The app quits: the scripts hear it, and the callbacks already in flight finish before the process ends.</summary>
		public static void Quit()
		{
			OnMainThread(() => Broadcast("OnApplicationQuit", null));
			for (int i = 0; i < 10 && !mainQueue.IsEmpty; i++) OnMainThread(DrainMainQueue);
		}

		/// <summary>Runs the action as part of the player loop, so the tasks it continues come back to the main thread.</summary>
		public static void OnMainThread(Action action)
		{
			mainThread = Thread.CurrentThread;
			Task task = new Task(action);
			frameTask = task;
			task.RunSynchronously(scheduler);
			if (task.IsFaulted) Debug.LogException(task.Exception.InnerException);
		}

		// ---------------------------------------------------------------- coroutines and Invoke

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			Coroutine c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			if (routine == null) return c;
			// The first step runs even when the owner's object is inactive. Unity refuses to start
			// a coroutine on an inactive object and logs an error.
			Step(c);
			if (!c.finished) coroutines.Add(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (Coroutine c in coroutines.Where(c => c.owner == (object)owner && which(c)).ToList())
			{
				c.finished = true;
				coroutines.Remove(c);
			}
		}

		static void Step(Coroutine c)
		{
			c.lastStepFrame = FrameCount;
			bool more;
			try { more = c.routine.MoveNext(); }
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (!more)
			{
				c.finished = true;
				return;
			}
			object current = c.routine.Current;
			if (current is IEnumerator && !(current is CustomYieldInstruction))
			{
				current = StartCoroutine(c.owner, (IEnumerator)current, null);
			}
			c.waitingFor = current;
			WaitForSeconds w = current as WaitForSeconds;
			if (w != null) c.resumeAt = GameTime + w.seconds;
		}

		static bool Ready(Coroutine c, bool endOfFrame)
		{
			object w = c.waitingFor;
			if (w is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (c.lastStepFrame == FrameCount) return false;
			if (w is WaitForSeconds) return GameTime >= c.resumeAt - 1e-4f;
			if (w is CustomYieldInstruction) return !((CustomYieldInstruction)w).keepWaiting;
			if (w is Coroutine) return ((Coroutine)w).finished;
			return true;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in coroutines.ToList())
			{
				if (c.finished) continue;
				MonoBehaviour o = c.owner;
				if (o.destroyed || !o.gameObject.activeInHierarchy)
				{
					c.finished = true;
					coroutines.Remove(c);
					continue;
				}
				if (!Ready(c, endOfFrame)) continue;
				Step(c);
				if (c.finished) coroutines.Remove(c);
			}
		}

		class PendingInvoke
		{
			public MonoBehaviour owner;
			public string method;
			public float at;
			public float repeat;
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat)
		{
			invokes.Add(new PendingInvoke { owner = owner, method = method, at = GameTime + delay, repeat = repeat });
		}

		internal static void CancelInvokes(MonoBehaviour owner, string method)
		{
			invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));
		}

		internal static bool IsInvoking(MonoBehaviour owner, string method)
		{
			return invokes.Any(i => i.owner == (object)owner && i.method == method);
		}

		static void RunInvokes()
		{
			foreach (PendingInvoke i in invokes.ToList())
			{
				if (i.owner.destroyed)
				{
					invokes.Remove(i);
					continue;
				}
				if (GameTime < i.at - 1e-4f || !i.owner.gameObject.activeInHierarchy) continue;
				if (i.repeat > 0) i.at += i.repeat;
				else invokes.Remove(i);
				Send(i.owner, i.method, null);
			}
		}

		// ---------------------------------------------------------------- main thread

		/// <summary>Runs the action on the main thread at the start of the next frame.</summary>
		public static void Post(Action action) { mainQueue.Enqueue(action); }

		/// <summary>How many frames an answer over the network or from a native plugin takes to arrive.</summary>
		public const int Latency = 3;

		/// <summary>An answer on its way; answers arrive in the order they were asked for.</summary>
		public sealed class Answer
		{
			internal int sentFrame;
			internal volatile Action action;
		}

		static readonly List<Answer> answers = new List<Answer>();

		/// <summary>Reserves the place of an answer asked for now.</summary>
		public static Answer Expect()
		{
			Answer a = new Answer { sentFrame = FrameCount };
			lock (answers) answers.Add(a);
			return a;
		}

		/// <summary>The answer is in; it runs on the main thread once the latency has passed and the earlier answers have run.</summary>
		public static void Arrive(Answer answer, Action action) { answer.action = action; }

		static void DeliverAnswers()
		{
			while (true)
			{
				Answer next;
				lock (answers)
				{
					if (answers.Count == 0 || answers[0].action == null || FrameCount < answers[0].sentFrame + Latency) return;
					next = answers[0];
					answers.RemoveAt(0);
				}
				try { next.action(); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}

		/// <summary>Marks network work in flight; a frame does not begin until it has finished.</summary>
		public static void BeginIO() { Interlocked.Increment(ref pendingIO); }

		public static void EndIO() { Interlocked.Decrement(ref pendingIO); }

		static void WaitForIO()
		{
			DateTime limit = DateTime.UtcNow.AddSeconds(15);
			while (Volatile.Read(ref pendingIO) > 0 && DateTime.UtcNow < limit) Thread.Sleep(1);
		}

		static void DrainMainQueue()
		{
			int count = mainQueue.Count;
			for (int i = 0; i < count && mainQueue.TryDequeue(out Action a); i++)
			{
				try { a(); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}

		/// <summary>Continuations of tasks started on the main thread come back to it, one frame later.</summary>
		sealed class MainThreadScheduler : TaskScheduler
		{
			protected override void QueueTask(Task task) { Post(() => TryExecuteTask(task)); }

			protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
			{
				return task == frameTask && Thread.CurrentThread == mainThread && TryExecuteTask(task);
			}

			protected override IEnumerable<Task> GetScheduledTasks() { return Enumerable.Empty<Task>(); }
		}

		// ---------------------------------------------------------------- the frame

		/// <summary>One frame of the player loop, after which game time has moved on by FrameTime.</summary>
		public static void Frame() { OnMainThread(RunFrame); }

		public static void RunFrames(int count)
		{
			for (int i = 0; i < count; i++) Frame();
		}

		public static void RunSeconds(float seconds) { RunFrames((int)Math.Ceiling(seconds / FrameTime - 1e-4)); }

		static void RunFrame()
		{
			WaitForIO();
			FrameCount++;
			// Game time advances by exactly FrameTime each frame, however long the frame took. In
			// Unity, time follows the real duration of each frame.
			GameTime = FrameCount * FrameTime;
			Input.BeginFrame();
			DrainMainQueue();
			DeliverAnswers();
			// Physics steps once a frame by the frame time, and no FixedUpdate message is ever
			// sent. Unity runs FixedUpdate and physics at a fixed timestep, which can happen zero
			// or several times in one frame.
			Physics.Step(FrameTime);
			foreach (Behaviour b in ActiveBehaviours())
			{
				if (!b.started && b.enabledFlag && b.awoken)
				{
					b.started = true;
					Call(b, "Start");
				}
			}
			foreach (Behaviour b in ActiveBehaviours())
			{
				if (b.started && b.enabledFlag && !b.destroyed && b.gameObject.activeInHierarchy) Call(b, "Update");
			}
			RunCoroutines(false);
			RunInvokes();
			Animator.UpdateAll(FrameTime);
			foreach (Behaviour b in ActiveBehaviours())
			{
				if (b.started && b.enabledFlag && !b.destroyed && b.gameObject.activeInHierarchy) Call(b, "LateUpdate");
			}
			RunCoroutines(true);
			foreach (KeyValuePair<float, Object> d in destroyQueue.ToList())
			{
				if (d.Key > GameTime + 1e-4f) continue;
				destroyQueue.Remove(d);
				DestroyNow(d.Value);
			}
			Input.EndFrame();
			if (pendingScene != null)
			{
				string name = pendingScene;
				pendingScene = null;
				LoadScene(name);
			}
		}

		static List<Behaviour> ActiveBehaviours()
		{
			List<Behaviour> list = new List<Behaviour>();
			foreach (GameObject go in objects.ToList())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components)
				{
					if (c is MonoBehaviour && !c.destroyed) list.Add((Behaviour)c);
				}
			}
			return list;
		}

		// ---------------------------------------------------------------- cloning

		/// <summary>
		/// Copies an object with its children and components into the scene. References that point
		/// inside the copied hierarchy are pointed at the copies; others are kept.
		/// </summary>
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation, Transform parent)
		{
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
			{
				Object copy = (Object)CloneValue(original, new Dictionary<object, object>(), true);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<object, object> map = new Dictionary<object, object>();
			bool wasLoading = loadingScene;
			loadingScene = true;
			GameObject root;
			try
			{
				root = CopyTree(source, map);
				root.name = source.name + "(Clone)";
				foreach (KeyValuePair<object, object> pair in map.ToList())
				{
					if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
				}
				if (parent != null) root.transform.SetParent(parent, false);
				if (position.HasValue) root.transform.position = position.Value;
				if (rotation.HasValue) root.transform.rotation = rotation.Value;
			}
			finally { loadingScene = wasLoading; }
			if (!loadingScene)
			{
				List<Behaviour> awake = deferredAwake.ToList();
				deferredAwake.Clear();
				foreach (Behaviour b in awake)
				{
					if (!b.destroyed && b.gameObject.activeInHierarchy) Wake(b);
				}
			}
			return original is GameObject ? (Object)root : (Object)map[original];
		}

		static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
		{
			GameObject copy = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.tag = source.tag;
			copy.layer = source.layer;
			copy.activeFlag = source.activeFlag;
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			copy.transform.localScale = source.transform.localScale;
			if (source.transform is RectTransform) ((RectTransform)copy.transform).sizeDelta = ((RectTransform)source.transform).sizeDelta;
			foreach (Component c in source.components)
			{
				if (c is Transform) continue;
				// The copy is made without running its constructor or field initializers. Unity
				// does run a script's constructor when it makes the copy.
				Component n = (Component)RuntimeHelpers.GetUninitializedObject(c.GetType());
				typeof(Object).GetField("instanceId", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(n, NextInstanceId());
				n.Attach(copy);
				if (n is Behaviour) ((Behaviour)n).enabledFlag = ((Behaviour)c).enabledFlag;
				copy.components.Add(n);
				map[c] = n;
			}
			foreach (Component c in copy.components)
			{
				if (c is Behaviour) deferredAwake.Add((Behaviour)c);
			}
			foreach (Transform child in source.transform.children)
			{
				GameObject childCopy = CopyTree(child.gameObject, map);
				childCopy.transform.SetParent(copy.transform, false);
			}
			return copy;
		}

		static int NextInstanceId() { return new Object().GetInstanceID(); }

		static readonly HashSet<Type> engineBases = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour) };

		static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			for (Type t = from.GetType(); t != null && !engineBases.Contains(t); t = t.BaseType)
			{
				// Every instance field of the script is copied, private and non-serialized ones
				// included. Unity's Instantiate carries over only serialized fields (public or
				// SerializeField, and not NonSerialized), and the others keep what the new
				// instance's own initialisation gives them.
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					f.SetValue(to, CloneValue(f.GetValue(from), map, false));
				}
			}
		}

		static object CloneValue(object v, Dictionary<object, object> map, bool forceCopy)
		{
			if (v == null || v is string || v is Delegate || v.GetType().IsPrimitive || v.GetType().IsEnum || v is Type) return v;
			object mapped;
			if (map.TryGetValue(v, out mapped)) return mapped;
			Type type = v.GetType();
			if (v is Object && !forceCopy) return v;
			if (type.IsValueType) return v;
			if (v is Array)
			{
				Array a = (Array)v;
				Array copy = Array.CreateInstance(type.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(CloneValue(a.GetValue(i), map, false), i);
				return copy;
			}
			if (v is IList && type.IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)v) copy.Add(CloneValue(item, map, false));
				return copy;
			}
			if (forceCopy || type.IsSerializable || type.GetCustomAttribute<SerializableAttribute>() != null)
			{
				object copy = RuntimeHelpers.GetUninitializedObject(type);
				map[v] = copy;
				if (copy is Object) typeof(Object).GetField("instanceId", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(copy, NextInstanceId());
				for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				{
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (f.Name == "instanceId" && t == typeof(Object)) continue;
						f.SetValue(copy, CloneValue(f.GetValue(v), map, false));
					}
				}
				return copy;
			}
			// An object of a class that is not serializable is shared between the original and the
			// copy here. Unity does not serialize such a field, so its copy would not point at the
			// original's object.
			return v;
		}
	}
}
