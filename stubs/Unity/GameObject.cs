// Stand-in for the Unity engine: UnityEngine.GameObject (components, activity, tags, lookup).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		[ThreadStatic] internal static GameObject constructing;
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfValue = true;
		/// <summary>Made as a placeholder for scene or prefab data: GetComponent adds a missing component.</summary>
		internal bool blank;
		/// <summary>An asset (a loaded prefab): never active, not in the scene.</summary>
		internal bool asset;
		readonly Transform transformValue;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			// Every object here gets a RectTransform, while a new GameObject in Unity gets a plain
			// Transform.
			transformValue = (Transform)Engine.Construct(typeof(RectTransform), this);
			components.Add(transformValue);
			Engine.Register(this);
		}

		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (var t in components) AddComponent(t);
		}

		public Transform transform { get { return transformValue; } }

		public GameObject gameObject { get { return this; } }

		/// <summary>
		/// Any string is accepted here, while Unity throws when a tag is set that is not defined in
		/// the project's tag list.
		/// </summary>
		public string tag { get; set; } = "Untagged";

		public bool CompareTag(string tag) { return this.tag == tag; }

		public bool activeSelf { get { return activeSelfValue; } }

		public bool activeInHierarchy
		{
			get
			{
				for (var t = transformValue; t != null; t = t.parentValue)
					if (t.gameObject.destroyed || !t.gameObject.activeSelfValue) return false;
				return true;
			}
		}

		/// <summary>Active in the scene: what gets messages and runs coroutines (a loaded prefab asset never does).</summary>
		internal bool Live
		{
			get
			{
				for (var t = transformValue; t != null; t = t.parentValue)
					if (t.gameObject.destroyed || t.gameObject.asset || !t.gameObject.activeSelfValue) return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (activeSelfValue == value || destroyed) return;
			bool was = Live;
			activeSelfValue = value;
			Engine.ActivityChanged(this, was);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type componentType) { return Engine.AddComponent(this, componentType); }

		// A blank object gives a component it lacks: the concrete type that stands for type where it stands
		Component AddBlank(Type type, bool allowed)
		{
			if (!allowed) return null;
			var concrete = Engine.Concrete(type, this);
			return Engine.CanAdd(concrete) ? Engine.AddLabeled(this, concrete) : null;
		}

		public T GetComponent<T>()
		{
			foreach (var c in components)
				if (c is T t && Object.IsAlive(c)) return t;
			// A blank object adds the missing component and returns it, while Unity returns null
			// when no such component is attached.
			return blank ? (T)(object)AddBlank(typeof(T), true) : default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (var c in components)
				if (type.IsInstanceOfType(c) && Object.IsAlive(c)) return c;
			return blank ? AddBlank(type, true) : null;
		}

		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			foreach (var c in components)
				if (c is T t && Object.IsAlive(c)) list.Add(t);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			var all = GetComponentsInChildren<T>(includeInactive);
			if (all.Length > 0) return all[0];
			return blank ? (T)(object)AddBlank(typeof(T), includeInactive || activeInHierarchy) : default(T);
		}

		public T GetComponentInParent<T>()
		{
			for (var t = transformValue; t != null; t = t.parentValue)
			{
				if (!t.gameObject.activeInHierarchy) continue;
				foreach (var c in t.gameObject.components)
					if (c is T found && Object.IsAlive(c)) return found;
			}
			return default(T);
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			Collect(this, includeInactive, list);
			return list.ToArray();
		}

		static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
		{
			if (!Object.IsAlive(go) || (!includeInactive && !go.activeInHierarchy)) return;
			foreach (var c in go.components)
				if (c is T t && Object.IsAlive(c)) list.Add(t);
			foreach (var child in go.transformValue.children.ToArray())
				Collect(child.gameObject, includeInactive, list);
		}

		public static GameObject Find(string name)
		{
			foreach (var go in Engine.AllObjects())
				if (go.activeInHierarchy && Engine.PathMatches(go, name)) return go;
			return null;
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (var go in Engine.AllObjects())
				if (go.activeInHierarchy && go.tag == tag) return go;
			return null;
		}

		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			var list = new List<GameObject>();
			foreach (var go in Engine.AllObjects())
				if (go.activeInHierarchy && go.tag == tag) list.Add(go);
			return list.ToArray();
		}
	}
}
