// Stand-in for the Unity engine: UnityEngine.RectTransform (stores the anchor numbers; rect and offsets follow Unity's relations).
namespace UnityEngine
{
	public sealed class RectTransform : Transform
	{
		public enum Axis { Horizontal = 0, Vertical = 1 }

		public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 anchoredPosition { get; set; }
		/// <summary>
		/// These are plain stored values, so setting one notifies no component, unlike Unity, where
		/// a change of size reaches OnRectTransformDimensionsChange.
		/// </summary>
		public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

		public Vector2 offsetMin
		{
			get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); }
			set
			{
				var offset = value - offsetMin;
				sizeDelta -= offset;
				anchoredPosition += Vector2.Scale(offset, Vector2.one - pivot);
			}
		}

		public Vector2 offsetMax
		{
			get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
			set
			{
				var offset = value - offsetMax;
				sizeDelta += offset;
				anchoredPosition += Vector2.Scale(offset, pivot);
			}
		}

		/// <summary>The parent's rect (the screen for a root object).</summary>
		Rect ParentRect
		{
			get
			{
				var p = parentValue as RectTransform;
				if (p != null) return p.rect;
				return new Rect(0, 0, Screen.width, Screen.height);
			}
		}

		public Rect rect
		{
			get
			{
				var ps = ParentRect.size;
				var size = Vector2.Scale(ps, anchorMax - anchorMin) + sizeDelta;
				return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
			}
		}

		Vector2 AnchorReference
		{
			get
			{
				var pr = ParentRect;
				var a = new Vector2(Mathf.Lerp(anchorMin.x, anchorMax.x, pivot.x), Mathf.Lerp(anchorMin.y, anchorMax.y, pivot.y));
				return pr.position + Vector2.Scale(pr.size, a);
			}
		}

		public override Vector3 localPosition
		{
			get { var p = AnchorReference + anchoredPosition; return new Vector3(p.x, p.y, localPositionValue.z); }
			set { anchoredPosition = (Vector2)value - AnchorReference; localPositionValue = new Vector3(0, 0, value.z); }
		}

		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			var ps = ParentRect.size;
			var s = sizeDelta;
			if (axis == Axis.Horizontal) s.x = size - ps.x * (anchorMax.x - anchorMin.x);
			else s.y = size - ps.y * (anchorMax.y - anchorMin.y);
			sizeDelta = s;
		}

		internal override void CopyFrom(Transform source)
		{
			base.CopyFrom(source);
			var r = source as RectTransform;
			if (r == null) return;
			anchorMin = r.anchorMin; anchorMax = r.anchorMax; anchoredPosition = r.anchoredPosition;
			sizeDelta = r.sizeDelta; pivot = r.pivot;
		}
	}
}
