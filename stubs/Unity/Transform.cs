// Stand-in for the Unity engine: UnityEngine.Transform (hierarchy, positions and scale; no rotation).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform parentValue;
		internal readonly List<Transform> children = new List<Transform>();
		internal Vector3 localPositionValue;
		Vector3 localScaleValue = Vector3.one;

		public Transform parent { get { return parentValue; } set { SetParent(value, true); } }

		public Transform root { get { var t = this; while (t.parentValue != null) t = t.parentValue; return t; } }

		public int childCount { get { return children.Count; } }

		/// <summary>
		/// An index out of range throws the List's ArgumentOutOfRangeException here, while Unity
		/// throws its own exception for a child out of bounds.
		/// </summary>
		public Transform GetChild(int index) { return children[index]; }

		public virtual Vector3 localPosition { get { return localPositionValue; } set { localPositionValue = value; } }

		public Vector3 localScale { get { return localScaleValue; } set { localScaleValue = value; } }

		public Vector3 lossyScale
		{
			get { return parentValue == null ? localScaleValue : Vector3.Scale(parentValue.lossyScale, localScaleValue); }
		}

		public Vector3 position
		{
			get { return parentValue == null ? localPosition : parentValue.TransformPoint(localPosition); }
			set { localPosition = parentValue == null ? value : parentValue.InverseTransformPoint(value); }
		}

		public Vector3 TransformPoint(Vector3 point) { return position + Vector3.Scale(lossyScale, point); }

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			var s = lossyScale;
			var d = point - position;
			return new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
		}

		public void SetParent(Transform parent) { SetParent(parent, true); }

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (parent == parentValue) return;
			for (var p = parent; p != null; p = p.parentValue) if (p == this) return;
			Vector3 pos = position, scale = lossyScale;
			bool was = gameObject.Live;
			if (parentValue != null) parentValue.children.Remove(this);
			parentValue = parent;
			if (parent != null) parent.children.Add(this);
			if (worldPositionStays)
			{
				var ps = parent == null ? Vector3.one : parent.lossyScale;
				localScaleValue = new Vector3(ps.x == 0 ? 0 : scale.x / ps.x, ps.y == 0 ? 0 : scale.y / ps.y, ps.z == 0 ? 0 : scale.z / ps.z);
				position = pos;
			}
			Engine.ParentChanged(gameObject, was);
		}

		public Transform Find(string n)
		{
			var t = this;
			foreach (var part in n.Split('/'))
			{
				Transform next = null;
				foreach (var c in t.children) if (c.gameObject.name == part && Object.IsAlive(c)) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}

		/// <summary>
		/// A root gives 0 here, while in Unity a root's index is its place among the scene's root
		/// objects.
		/// </summary>
		public int GetSiblingIndex() { return parentValue == null ? 0 : parentValue.children.IndexOf(this); }

		public void SetSiblingIndex(int index)
		{
			if (parentValue == null) return;
			var list = parentValue.children;
			list.Remove(this);
			if (index < 0) index = 0;
			if (index > list.Count) index = list.Count;
			list.Insert(index, this);
		}

		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

		public void SetAsFirstSibling() { SetSiblingIndex(0); }

		public bool IsChildOf(Transform parent)
		{
			for (var t = this; t != null; t = t.parentValue) if (t == parent) return true;
			return false;
		}

		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		internal virtual void CopyFrom(Transform source)
		{
			localPositionValue = source.localPositionValue;
			localScaleValue = source.localScaleValue;
		}
	}
}
