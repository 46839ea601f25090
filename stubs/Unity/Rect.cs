// Stand-in for the Unity engine: UnityEngine.Rect value type.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Rect
	{
		float xValue, yValue, widthValue, heightValue;

		public Rect(float x, float y, float width, float height) { xValue = x; yValue = y; widthValue = width; heightValue = height; }
		public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y) { }

		public static Rect MinMaxRect(float xmin, float ymin, float xmax, float ymax) { return new Rect(xmin, ymin, xmax - xmin, ymax - ymin); }

		public float x { get { return xValue; } set { xValue = value; } }
		public float y { get { return yValue; } set { yValue = value; } }
		public float width { get { return widthValue; } set { widthValue = value; } }
		public float height { get { return heightValue; } set { heightValue = value; } }
		public Vector2 position { get { return new Vector2(xValue, yValue); } }
		public Vector2 size { get { return new Vector2(widthValue, heightValue); } }
		public Vector2 center { get { return new Vector2(xValue + widthValue / 2, yValue + heightValue / 2); } }
		/// <summary>
		/// xMin to yMax are read-only in this stub, while in Unity each one has a setter that moves
		/// that edge and keeps the opposite edge in place.
		/// </summary>
		public float xMin { get { return xValue; } }
		public float yMin { get { return yValue; } }
		public float xMax { get { return xValue + widthValue; } }
		public float yMax { get { return yValue + heightValue; } }

		public bool Contains(Vector2 point) { return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax; }

		public override string ToString() { return string.Format(System.Globalization.CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height); }
	}
}
