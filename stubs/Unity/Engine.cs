// Stand-in for the Unity engine: the player loop and object bookkeeping (UnityEngine.Engine is the host's API, not Unity's).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	/// <summary>
	/// What the Unity player does around the game code: the frame loop, message methods, coroutines, Invoke timers,
	/// destruction at the end of a frame, placeholder scenes, and blank placeholders for scene and prefab data.
	/// Everything runs on the thread that calls <see cref="Frame"/>.
	/// </summary>
	public static class Engine
	{
		const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Component> live = new List<Component>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Timer> timers = new List<Timer>();
		static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, KeyValuePair<string, Type>> scenes = new Dictionary<string, KeyValuePair<string, Type>>();
		static readonly HashSet<Type> labeled = new HashSet<Type>();
		static readonly List<KeyValuePair<Type, KeyValuePair<Type, Type>>> contextTypes = new List<KeyValuePair<Type, KeyValuePair<Type, Type>>>();
		static readonly Dictionary<string, Action<Component>> sceneBuilds = new Dictionary<string, Action<Component>>();
		static readonly Dictionary<Type, Action<Component>> contents = new Dictionary<Type, Action<Component>>();
		static readonly List<KeyValuePair<string, AsyncOperation>> pendingLoads = new List<KeyValuePair<string, AsyncOperation>>();
		static readonly Dictionary<string, List<GameObject>> loadedScenes = new Dictionary<string, List<GameObject>>();
		static readonly Dictionary<(Type, string, int), MethodInfo> messages = new Dictionary<(Type, string, int), MethodInfo>();
		static readonly Dictionary<Type, Type> concreteTypes = new Dictionary<Type, Type>();
		static readonly Dictionary<Type, Component> fillPath = new Dictionary<Type, Component>();
		static readonly Dictionary<Type, Component> fillMade = new Dictionary<Type, Component>();
		static int fillDepth, fillCount;
		static double startSeconds;
		static float fixedTime;
		internal static volatile bool quitRequested;

		sealed class Timer
		{
			public MonoBehaviour owner;
			public string method;
			public float at;
			public float repeat;
			public bool cancelled;
		}

		/// <summary>Application.persistentDataPath; the host sets it before the game starts.</summary>
		public static string DataPath { get; set; } = Path.Combine(
			Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify) is string d && d.Length > 0 ? d : Path.GetTempPath(),
			"KyVuong");

		/// <summary>Application.Quit was called.</summary>
		public static bool QuitRequested { get { return quitRequested; } }

		/// <summary>Live root objects of the scene, in creation order (loaded prefab assets are not in it).</summary>
		public static IEnumerable<GameObject> RootObjects
		{
			get
			{
				var list = new List<GameObject>();
				foreach (var go in objects)
					if (Object.IsAlive(go) && !go.asset && go.transform.parentValue == null) list.Add(go);
				return list;
			}
		}

		/// <summary>Names the placeholder scene that LoadSceneAsync(sceneName) makes: a root tagged tag whose first child carries controller;
		/// build, if given, adds to the controller's object what else the scene file holds.</summary>
		public static void RegisterScene(string sceneName, string tag, Type controller, Action<Component> build = null)
		{
			scenes[sceneName] = new KeyValuePair<string, Type>(tag, controller);
			sceneBuilds[sceneName] = build;
		}

		/// <summary>Which component a placeholder for an abstract component type carries (what the prefabs would say), e.g. a list's layout.</summary>
		public static void RegisterConcrete(Type abstractType, Type concreteType)
		{
			concreteTypes[abstractType] = concreteType;
		}

		/// <summary>What the scene or prefab file holds under a blank object that carries a component of this type, beside
		/// the objects its fields name (e.g. a pool of list tiles): build adds it before the component wakes.</summary>
		public static void RegisterContent(Type type, Action<Component> build)
		{
			contents[type] = build;
		}

		/// <summary>A placeholder for a component of this type carries a label child, as a button does (what the prefabs say of the game's own controls).</summary>
		public static void RegisterLabeled(Type type)
		{
			labeled.Add(type);
		}

		/// <summary>Which component a blank object under a component of type within carries for an abstract type, e.g. the items of one list.</summary>
		public static void RegisterConcrete(Type abstractType, Type concreteType, Type within)
		{
			var context = new KeyValuePair<Type, KeyValuePair<Type, Type>>(abstractType, new KeyValuePair<Type, Type>(within, concreteType));
			if (!contextTypes.Contains(context)) contextTypes.Add(context);
		}

		internal static Type Concrete(Type type, GameObject go = null)
		{
			var contexts = contextTypes.Where(m => m.Key == type).ToList();
			for (var t = contexts.Count > 0 && go != null ? go.transform : null; t != null; t = t.parent)
				foreach (var context in contexts)
					if (t.gameObject.GetComponents<Component>().Any(c => context.Value.Key.IsInstanceOfType(c)))
						return context.Value.Value;
			return concreteTypes.TryGetValue(type, out var concrete) ? concrete : type;
		}

		/// <summary>A blank object, as a scene or prefab object would be: GetComponent adds what it lacks.</summary>
		public static GameObject CreateBlank(string name)
		{
			var go = new GameObject(name);
			go.blank = true;
			return go;
		}

		/// <summary>Whether go is a blank placeholder (made by a placeholder fill, Resources.Load, the scene loader, CreateBlank, or cloned from one).</summary>
		public static bool IsBlank(GameObject go) { return go != null && go.blank; }

		/// <summary>One frame: scene loads, Start, FixedUpdate, Update, Invoke timers, coroutines, LateUpdate, end-of-frame coroutines, destruction.</summary>
		public static void Frame()
		{
			// Time.time here follows the real clock since Reset, with no time scale and no cap on
			// the step. In Unity, the frame step is multiplied by Time.timeScale and
			// Time.deltaTime is capped at Time.maximumDeltaTime.
			float now = (float)(Time.clock.Elapsed.TotalSeconds - startSeconds);
			Time.frameCount++;
			Time.deltaTime = Time.frameCount == 1 ? 1f / 30 : now - Time.time;
			Time.time = now;

			CompleteSceneLoads();
			RunStarts();
			int steps = 0;
			// Catch-up is capped at ten FixedUpdate steps per frame, after which fixed time jumps
			// to the frame's time. Unity instead bounds how far fixed time can catch up in one
			// frame with Time.maximumDeltaTime, not with a step count.
			while (fixedTime + Time.fixedDeltaTime <= Time.time && steps < 10)
			{
				fixedTime += Time.fixedDeltaTime;
				steps++;
				Broadcast("FixedUpdate", true);
			}
			if (steps == 10) fixedTime = Time.time;
			Broadcast("Update", true);
			RunInvokes();
			RunCoroutines(false);
			Broadcast("LateUpdate", true);
			RunCoroutines(true);
			RunDestroys();
			live.RemoveAll(c => c.destroyed);
			objects.RemoveAll(o => o.destroyed);
		}

		/// <summary>Runs frames at about 30 a second on the real clock for the given time (stops early when Application.Quit is called).</summary>
		public static void RunFor(float seconds)
		{
			var end = Time.clock.Elapsed.TotalSeconds + seconds;
			do
			{
				var start = Time.clock.Elapsed.TotalMilliseconds;
				Frame();
				int rest = (int)(1000.0 / 30 - (Time.clock.Elapsed.TotalMilliseconds - start));
				if (rest > 0) Thread.Sleep(rest);
			}
			while (Time.clock.Elapsed.TotalSeconds < end && !quitRequested);
		}

		/// <summary>Sends OnApplicationPause(paused) to every live component.</summary>
		public static void Pause(bool paused) { Broadcast("OnApplicationPause", false, paused); }

		/// <summary>Ends the run as Unity does: OnApplicationQuit on every live component, then PlayerPrefs are saved.</summary>
		public static void Quit()
		{
			Broadcast("OnApplicationQuit", false);
			PlayerPrefs.SaveIfRead();
		}

		/// <summary>Forgets every object, loaded scene, coroutine and timer (they count as destroyed), the PlayerPrefs read and the log handlers, and restarts Time. Registered scenes are kept.</summary>
		public static void Reset()
		{
			foreach (var go in objects)
			{
				foreach (var c in go.components) c.destroyed = true;
				go.destroyed = true;
			}
			Resources.Forget();
			objects.Clear();
			live.Clear();
			coroutines.Clear();
			timers.Clear();
			pendingDestroy.Clear();
			pendingLoads.Clear();
			loadedScenes.Clear();
			fillPath.Clear();
			fillMade.Clear();
			fillDepth = fillCount = 0;
			Camera.ResetMain();
			PlayerPrefs.Forget();
			Application.ForgetLogHandlers();
			startSeconds = Time.clock.Elapsed.TotalSeconds;
			Time.time = Time.deltaTime = 0f;
			Time.frameCount = 0;
			fixedTime = 0f;
			quitRequested = false;
		}

		internal static float RealTime { get { return (float)(Time.clock.Elapsed.TotalSeconds - startSeconds); } }

		// ---- objects ----

		internal static void Register(GameObject go) { objects.Add(go); }

		internal static IEnumerable<GameObject> AllObjects()
		{
			foreach (var go in objects.ToArray())
				if (Object.IsAlive(go) && !go.asset) yield return go;
		}

		internal static bool PathMatches(GameObject go, string name)
		{
			var path = go.name;
			for (var t = go.transform.parentValue; t != null; t = t.parentValue) path = t.gameObject.name + "/" + path;
			if (name.StartsWith("/")) return path == name.Substring(1);
			return path == name || path.EndsWith("/" + name);
		}

		internal static Component Construct(Type type, GameObject go)
		{
			var previous = GameObject.constructing;
			GameObject.constructing = go;
			try
			{
				return (Component)Activator.CreateInstance(type, true);
			}
			finally
			{
				GameObject.constructing = previous;
			}
		}

		internal static bool CanAdd(Type type)
		{
			return typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.ContainsGenericParameters
				&& !typeof(Transform).IsAssignableFrom(type)
				&& type != typeof(Component) && type != typeof(Behaviour) && type != typeof(MonoBehaviour);
		}

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type)) return go.transform;
			if (!Object.IsAlive(go)) return null;
			if (!CanAdd(type))
			{
				Debug.LogError("AddComponent: cannot add " + type + " to " + go.name);
				return null;
			}
			Component c;
			try
			{
				c = Construct(type, go);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
			go.components.Add(c);
			live.Add(c);
			Fill(c);
			if (go.blank && contents.TryGetValue(type, out var content)) content(c);
			if (go.Live) Wake(c);
			return c;
		}

		internal static Object NewAsset(Type type, string name)
		{
			if (type.IsAbstract || !typeof(Object).IsAssignableFrom(type) || type == typeof(Object) || typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject)) return null;
			if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
			var asset = (Object)Activator.CreateInstance(type, true);
			asset.name = name;
			return asset;
		}

		// ---- activity and messages ----

		static void Wake(Component c)
		{
			var go = c.gameObject;
			if (!Object.IsAlive(c) || !go.Live) return;
			if (!c.awakened)
			{
				c.awakened = true;
				Send(c, "Awake");
			}
			var b = c as Behaviour;
			if (b != null && b.enabledValue && !c.enableCalled && Object.IsAlive(c) && go.Live)
			{
				c.enableCalled = true;
				Send(c, "OnEnable");
			}
		}

		static void Activate(GameObject go)
		{
			if (!go.Live) return;
			foreach (var c in go.components.ToArray())
			{
				if (!go.Live) return;
				Wake(c);
			}
			foreach (var child in go.transform.children.ToArray()) Activate(child.gameObject);
		}

		static void Deactivate(GameObject go)
		{
			foreach (var c in go.components.ToArray())
			{
				if (c is MonoBehaviour mb) StopAllCoroutines(mb);
				if (c.enableCalled)
				{
					c.enableCalled = false;
					Send(c, "OnDisable");
				}
			}
			foreach (var child in go.transform.children.ToArray()) Deactivate(child.gameObject);
		}

		internal static void ActivityChanged(GameObject go, bool wasActive)
		{
			bool now = go.Live;
			if (now == wasActive) return;
			if (now) Activate(go);
			else Deactivate(go);
		}

		internal static void ParentChanged(GameObject go, bool wasActive) { ActivityChanged(go, wasActive); }

		internal static void EnabledChanged(Behaviour b)
		{
			if (!b.awakened || !Object.IsAlive(b) || !b.gameObject.Live) return;
			if (b.enabledValue && !b.enableCalled)
			{
				b.enableCalled = true;
				Send(b, "OnEnable");
			}
			else if (!b.enabledValue && b.enableCalled)
			{
				b.enableCalled = false;
				Send(b, "OnDisable");
			}
		}

		static MethodInfo FindMethod(Type type, string name, Type[] signature)
		{
			var key = (type, name, signature.Length);
			if (messages.TryGetValue(key, out var found)) return found;
			for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				found = t.GetMethod(name, AnyInstance, null, signature, null);
				if (found != null && !found.ContainsGenericParameters) break;
				found = null;
			}
			messages[key] = found;
			return found;
		}

		/// <summary>Calls a message method by name (private ones too); an exception is logged, as Unity does.</summary>
		static object Send(Component c, string name, params object[] args)
		{
			if (!(c is MonoBehaviour)) return null;
			var types = new Type[args.Length];
			for (int i = 0; i < args.Length; i++) types[i] = args[i].GetType();
			var m = FindMethod(c.GetType(), name, types);
			if (m == null) return null;
			try
			{
				return m.Invoke(c, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			return null;
		}

		static bool Runs(Component c)
		{
			return c is MonoBehaviour mb && mb.started && mb.enabledValue && Object.IsAlive(mb) && mb.gameObject.Live;
		}

		static void Broadcast(string name, bool startedOnly, params object[] args)
		{
			foreach (var c in live.ToArray())
			{
				if (startedOnly ? !Runs(c) : !(c.awakened && Object.IsAlive(c))) continue;
				Send(c, name, args);
			}
		}

		static void RunStarts()
		{
			foreach (var c in live.ToArray())
			{
				var mb = c as MonoBehaviour;
				if (mb == null || mb.started || !mb.awakened || !mb.enabledValue || !Object.IsAlive(mb) || !mb.gameObject.Live) continue;
				mb.started = true;
				if (Send(mb, "Start") is IEnumerator routine) StartCoroutine(mb, routine);
			}
		}

		// ---- destruction ----

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		static void RunDestroys()
		{
			if (pendingDestroy.Count == 0) return;
			var due = pendingDestroy.FindAll(p => p.Value <= Time.time);
			pendingDestroy.RemoveAll(p => p.Value <= Time.time);
			foreach (var p in due)
				if (Object.IsAlive(p.Key)) DestroyNow(p.Key);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj is GameObject go)
			{
				if (go.Live) Deactivate(go);
				var tree = new List<GameObject>();
				CollectTree(go, tree);
				foreach (var g in tree)
					foreach (var c in g.components.ToArray())
						if (c.awakened) Send(c, "OnDestroy");
				foreach (var g in tree)
				{
					foreach (var c in g.components) Kill(c);
					g.destroyed = true;
				}
				var parent = go.transform.parentValue;
				if (parent != null) parent.children.Remove(go.transform);
			}
			else if (obj is Component c)
			{
				// Destroying a Transform is silently ignored in this stub, whereas Unity refuses
				// and logs an error telling the caller to destroy the GameObject instead.
				if (c is Transform) return;
				if (c.enableCalled)
				{
					c.enableCalled = false;
					Send(c, "OnDisable");
				}
				if (c.awakened) Send(c, "OnDestroy");
				Kill(c);
				c.gameObject.components.Remove(c);
			}
			else
			{
				obj.destroyed = true;
			}
		}

		static void CollectTree(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (var child in go.transform.children) CollectTree(child.gameObject, list);
		}

		static void Kill(Component c)
		{
			c.destroyed = true;
			if (c is MonoBehaviour mb)
			{
				StopAllCoroutines(mb);
				CancelInvoke(mb, null);
			}
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (!Object.IsAlive(owner) || !owner.gameObject.Live)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine(owner, routine);
			co.lastStepFrame = Time.frameCount;
			coroutines.Add(co);
			Step(co);
			return co;
		}

		static void Step(Coroutine co)
		{
			while (true)
			{
				if (co.stack.Count == 0)
				{
					co.done = true;
					return;
				}
				var top = co.stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					co.done = true;
					return;
				}
				if (co.done) return;
				if (!moved)
				{
					co.stack.Pop();
					continue;
				}
				var yielded = top.Current;
				if (yielded is IEnumerator nested && !(yielded is CustomYieldInstruction))
				{
					co.stack.Push(nested);
					continue;
				}
				co.waitFor = yielded;
				if (yielded is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
				return;
			}
		}

		static bool Ready(Coroutine co, bool endOfFrame)
		{
			var y = co.waitFor;
			if (y is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame || co.lastStepFrame == Time.frameCount) return false;
			if (y is WaitForSeconds) return Time.time >= co.resumeAt;
			if (y is CustomYieldInstruction custom) return !custom.keepWaiting;
			if (y is AsyncOperation op) return op.isDone;
			if (y is Coroutine other) return other.done;
			return true;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (var co in coroutines.ToArray())
			{
				if (co.done) continue;
				if (!Object.IsAlive(co.owner) || !co.owner.gameObject.Live)
				{
					co.done = true;
					continue;
				}
				bool ready;
				try
				{
					ready = Ready(co, endOfFrame);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					co.done = true;
					continue;
				}
				if (!ready) continue;
				co.lastStepFrame = Time.frameCount;
				co.waitFor = null;
				Step(co);
			}
			coroutines.RemoveAll(c => c.done);
		}

		internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) return;
			foreach (var co in coroutines)
				if (co.owner == (object)owner && co.routine == routine) co.done = true;
		}

		internal static void StopCoroutine(MonoBehaviour owner, Coroutine routine)
		{
			if (routine != null) routine.done = true;
		}

		internal static void StopAllCoroutines(MonoBehaviour owner)
		{
			foreach (var co in coroutines)
				if (co.owner == (object)owner) co.done = true;
		}

		// ---- Invoke by name ----

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
		{
			timers.Add(new Timer { owner = owner, method = method, at = Time.time + time, repeat = repeat });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			foreach (var t in timers)
				if (t.owner == (object)owner && (method == null || t.method == method)) t.cancelled = true;
		}

		internal static bool IsInvoking(MonoBehaviour owner, string method)
		{
			foreach (var t in timers)
				if (!t.cancelled && t.owner == (object)owner && t.method == method) return true;
			return false;
		}

		static void RunInvokes()
		{
			foreach (var t in timers.ToArray())
			{
				if (t.cancelled) continue;
				if (!Object.IsAlive(t.owner))
				{
					t.cancelled = true;
					continue;
				}
				if (Time.time < t.at) continue;
				if (t.repeat > 0)
				{
					t.at += t.repeat;
					if (t.at < Time.time) t.at = Time.time + t.repeat;
				}
				else t.cancelled = true;
				var m = FindMethod(t.owner.GetType(), t.method, Type.EmptyTypes);
				if (m == null)
				{
					Debug.LogError("Trying to Invoke method: " + t.owner.GetType().Name + "." + t.method + " couldn't be called.");
					continue;
				}
				try
				{
					m.Invoke(t.owner, null);
				}
				catch (TargetInvocationException e)
				{
					Debug.LogException(e.InnerException ?? e);
				}
			}
			timers.RemoveAll(t => t.cancelled);
		}

		// ---- scenes ----

		internal static AsyncOperation LoadScene(string sceneName)
		{
			if (!scenes.ContainsKey(sceneName))
			{
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
				return null;
			}
			var op = new AsyncOperation();
			pendingLoads.Add(new KeyValuePair<string, AsyncOperation>(sceneName, op));
			return op;
		}

		static void CompleteSceneLoads()
		{
			if (pendingLoads.Count == 0) return;
			var loads = pendingLoads.ToArray();
			pendingLoads.Clear();
			foreach (var load in loads)
			{
				var scene = scenes[load.Key];
				var root = CreateBlank(load.Key);
				root.tag = scene.Key;
				var child = CreateBlank(scene.Value.Name);
				child.transform.SetParent(root.transform, false);
				Stretch(root);
				Stretch(child);
				if (!loadedScenes.TryGetValue(load.Key, out var roots)) loadedScenes[load.Key] = roots = new List<GameObject>();
				roots.Add(root);
				var component = AddComponent(child, scene.Value);
				if (sceneBuilds.TryGetValue(load.Key, out var build) && build != null) build(component);
				load.Value.done = true;
			}
		}

		/// <summary>A scene's objects fill the screen, as its canvas does.</summary>
		static void Stretch(GameObject go)
		{
			var rt = (RectTransform)go.transform;
			rt.anchorMin = Vector2.zero;
			rt.anchorMax = Vector2.one;
			rt.sizeDelta = Vector2.zero;
			rt.anchoredPosition = Vector2.zero;
		}

		internal static bool UnloadScene(string sceneName)
		{
			if (!loadedScenes.TryGetValue(sceneName, out var roots)) return false;
			loadedScenes.Remove(sceneName);
			foreach (var root in roots)
				if (Object.IsAlive(root)) DestroyNow(root);
			return true;
		}

		// ---- blank placeholders ----

		/// <summary>Gives each public field of c that Unity would have filled from scene or prefab data and that is still null a blank placeholder.</summary>
		static void Fill(Component c)
		{
			if (fillDepth == 0)
			{
				fillCount = 0;
				fillMade.Clear();
			}
			fillDepth++;
			var type = c.GetType();
			bool mine = !fillPath.ContainsKey(type);
			if (mine) fillPath[type] = c;
			try
			{
				FillFields(c, c.gameObject, 0);
			}
			finally
			{
				if (mine) fillPath.Remove(type);
				fillDepth--;
			}
		}

		static void FillFields(object target, GameObject owner, int depth)
		{
			for (var t = target.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
			{
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || f.GetValue(target) != null) continue;
					var value = Placeholder(f.FieldType, f.Name, owner, depth);
					if (value != null) f.SetValue(target, value);
				}
			}
		}

		static GameObject BlankChild(string name, GameObject owner)
		{
			var go = CreateBlank(name);
			go.transform.SetParent(owner.transform, false);
			return go;
		}

		const int ArtSetSize = 16;

		static object Placeholder(Type type, string name, GameObject owner, int depth)
		{
			if (type == typeof(string)) return "";
			if (type.IsArray && NewAsset(type.GetElementType(), name) != null)
			{
				// a set of art (sprites, sounds): blank pieces, as many as a set in the game's scenes holds at most
				var set = Array.CreateInstance(type.GetElementType(), ArtSetSize);
				for (int i = 0; i < ArtSetSize; i++) set.SetValue(NewAsset(type.GetElementType(), name + i), i);
				return set;
			}
			if (type.IsArray) return Serializable(type.GetElementType()) ? Array.CreateInstance(type.GetElementType(), 0) : null;
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
				return Serializable(type.GetGenericArguments()[0]) ? Activator.CreateInstance(type) : null;
			if (type == typeof(GameObject)) return BlankChild(name, owner);
			if (typeof(Transform).IsAssignableFrom(type)) return BlankChild(name, owner).transform;
			if (typeof(Component).IsAssignableFrom(type))
			{
				type = Concrete(type);
				if (!CanAdd(type)) return null;
				if (fillPath.TryGetValue(type, out var ancestor) && Object.IsAlive(ancestor)) return ancestor;
				if (fillCount > 2000 && fillMade.TryGetValue(type, out var made) && Object.IsAlive(made)) return made;
				fillCount++;
				var comp = AddLabeled(BlankChild(name, owner), type);
				if (comp != null) fillMade[type] = comp;
				return comp;
			}
			// a piece of art in a group of them is named after the group too (redSet.general)
			if (typeof(Object).IsAssignableFrom(type)) return NewAsset(type, depth > 0 ? owner.name + "." + name : name);
			if (type == typeof(AnimationCurve)) return AnimationCurve.Linear(0f, 0f, 1f, 1f);
			// Nested serializable classes are built only down to depth 7 here, and Instantiate
			// copies them only to the same depth. Unity's serializer goes down to a depth of 10
			// before it stops.
			if (type.IsClass && depth < 7 && SerializableClass(type))
			{
				// its objects stand under one named after the field, as a panel groups them in the scene
				var data = Activator.CreateInstance(type, true);
				FillFields(data, BlankChild(name, owner), depth + 1);
				return data;
			}
			return null;
		}

		/// <summary>Adds a component to a blank object; a control's label child comes with it, as in scene and prefab data.</summary>
		internal static Component AddLabeled(GameObject go, Type type)
		{
			var label = LabelName(type);
			if (label != null && go.transform.childCount == 0) AddComponent(BlankChild(label, go), typeof(UnityEngine.UI.Text));
			return AddComponent(go, type);
		}

		/// <summary>A button or toggle in scene data has a child that carries its label (the game reads it with GetFirstChild&lt;Text&gt;).</summary>
		static string LabelName(Type type)
		{
			for (var t = type; t != null; t = t.BaseType)
			{
				if (t.FullName == "UnityEngine.UI.Button" || labeled.Contains(t)) return "Text";
				if (t.FullName == "UnityEngine.UI.Toggle") return "Label";
			}
			return null;
		}

		static bool SerializableClass(Type type)
		{
			return type.IsClass && !type.IsAbstract && !typeof(Delegate).IsAssignableFrom(type) && !typeof(Object).IsAssignableFrom(type)
				&& !type.ContainsGenericParameters && type.IsDefined(typeof(SerializableAttribute), false)
				&& (type.Namespace == null || !type.Namespace.StartsWith("System"))
				&& type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
		}

		/// <summary>Whether Unity would keep a value of this type in scene or prefab data.</summary>
		static bool Serializable(Type type)
		{
			if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)) return true;
			if (type.IsValueType) return !type.IsGenericType;
			return SerializableClass(type);
		}

		// ---- Instantiate ----

		static bool IsStandIn(Type t)
		{
			var ns = t.Namespace ?? "";
			return ns.StartsWith("UnityEngine") || ns.StartsWith("TMPro") || ns.StartsWith("Facebook") || ns.StartsWith("GoogleMobileAds") || t.Name.StartsWith("UniWebView");
		}

		internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
		{
			if (!Object.IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
			{
				var copy = (Object)Activator.CreateInstance(original.GetType(), true);
				for (var t = original.GetType(); t != typeof(Object); t = t.BaseType)
					foreach (var f in t.GetFields(AnyInstance))
						if (!f.IsInitOnly) f.SetValue(copy, f.GetValue(original));
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			var pairs = new List<KeyValuePair<Component, Component>>();
			var root = CloneTree(source, map, pairs);
			root.name = source.name + "(Clone)";
			foreach (var p in pairs) CopyFields(p.Key, p.Value, map);
			if (parent != null) root.transform.SetParent(parent, worldPositionStays);
			Activate(root);
			return map[original];
		}

		static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			var copy = new GameObject(source.name);
			copy.blank = source.blank;
			copy.tag = source.tag;
			copy.activeSelfValue = source.activeSelfValue;
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.transform.CopyFrom(source.transform);
			foreach (var c in source.components)
			{
				if (c is Transform || !Object.IsAlive(c)) continue;
				var d = Construct(c.GetType(), copy);
				if (c is Behaviour b) ((Behaviour)d).enabledValue = b.enabledValue;
				copy.components.Add(d);
				live.Add(d);
				map[c] = d;
				pairs.Add(new KeyValuePair<Component, Component>(c, d));
			}
			foreach (var child in source.transform.children)
			{
				if (!Object.IsAlive(child)) continue;
				var childCopy = CloneTree(child.gameObject, map, pairs);
				childCopy.transform.parentValue = copy.transform;
				copy.transform.children.Add(childCopy.transform);
			}
			return copy;
		}

		/// <summary>Copies what Unity would serialize: public fields of the game's types, every field of the stand-in's own types; references into the cloned tree point to the clones.</summary>
		static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth = 0)
		{
			for (var t = source.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				bool all = IsStandIn(t);
				foreach (var f in t.GetFields(AnyInstance))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || (!all && !f.IsPublic)) continue;
					if (CopyValue(f.GetValue(source), f.FieldType, map, depth, out var value)) f.SetValue(target, value);
				}
			}
		}

		static bool CopyValue(object value, Type type, Dictionary<Object, Object> map, int depth, out object result)
		{
			result = null;
			if (typeof(Delegate).IsAssignableFrom(type)) return false;
			if (value == null) return Serializable(type);
			if (value is Object o)
			{
				result = map.TryGetValue(o, out var mapped) ? mapped : o;
				return true;
			}
			var vt = value.GetType();
			if (vt.IsValueType || value is string)
			{
				result = value;
				return true;
			}
			if (depth >= 7) return false;
			if (vt.IsArray)
			{
				var e = vt.GetElementType();
				if (!Serializable(e)) return false;
				var source = (Array)value;
				var copy = Array.CreateInstance(e, source.Length);
				for (int i = 0; i < source.Length; i++)
					if (CopyValue(source.GetValue(i), e, map, depth + 1, out var item)) copy.SetValue(item, i);
				result = copy;
				return true;
			}
			if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
			{
				var e = vt.GetGenericArguments()[0];
				if (!Serializable(e)) return false;
				var copy = (IList)Activator.CreateInstance(vt);
				foreach (var v in (IList)value)
					copy.Add(CopyValue(v, e, map, depth + 1, out var item) ? item : null);
				result = copy;
				return true;
			}
			if (!SerializableClass(vt)) return false;
			var data = Activator.CreateInstance(vt, true);
			CopyFields(value, data, map, depth + 1);
			result = data;
			return true;
		}
	}
}
