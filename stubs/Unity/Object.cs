// Stand-in for the Unity engine: UnityEngine.Object (names, identity, destruction, Instantiate).
using System;

namespace UnityEngine
{
	public class Object
	{
		static int nextInstanceId;
		readonly int instanceId = System.Threading.Interlocked.Increment(ref nextInstanceId);
		string objectName = "";
		internal bool destroyed;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		public int GetInstanceID() { return instanceId; }

		internal static bool IsAlive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed && !o.IsDead(); }

		internal virtual bool IsDead() { return false; }

		public static bool operator ==(Object a, Object b)
		{
			bool an = !IsAlive(a), bn = !IsAlive(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return IsAlive(o); }

		public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && !IsAlive(this)); }

		public override int GetHashCode() { return instanceId; }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		public static void Destroy(Object obj, float t) { if (IsAlive(obj)) Engine.ScheduleDestroy(obj, t); }

		public static void DestroyImmediate(Object obj) { if (IsAlive(obj)) Engine.DestroyNow(obj); }

		/// <summary>
		/// This does nothing in this stub, while Unity keeps the target alive when a new scene is
		/// loaded.
		/// </summary>
		public static void DontDestroyOnLoad(Object target) { }

		public static Object Instantiate(Object original) { return Engine.Clone(original, null, false); }

		public static Object Instantiate(Object original, Transform parent) { return Engine.Clone(original, parent, false); }

		public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original, null, false); }

		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Engine.Clone(original, parent, false); }

		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Engine.Clone(original, parent, worldPositionStays); }
	}
}
