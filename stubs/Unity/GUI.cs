// Stand-in for the Unity engine: immediate-mode GUI types (nothing is drawn; OnGUI is not called).
namespace UnityEngine
{
	public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }

	public enum EventType { MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8 }

	public sealed class Event
	{
		static readonly Event layout = new Event { type = EventType.Layout };

		/// <summary>
		/// In this stub this is always one shared Layout event, while in Unity it is the event
		/// being handled and is null outside OnGUI.
		/// </summary>
		public static Event current { get { return layout; } }
		public EventType type { get; set; }
		public Vector2 mousePosition { get; set; }
	}

	public sealed class GUIStyleState
	{
		public Color textColor { get; set; }
	}

	public sealed class GUIStyle
	{
		public TextAnchor alignment { get; set; }
		public int fontSize { get; set; }
		public GUIStyleState normal { get; set; } = new GUIStyleState();
	}

	public static class GUI
	{
		public static void Box(Rect position, string text, GUIStyle style) { }
	}

	public static class GUIUtility
	{
		public static string systemCopyBuffer { get; set; } = "";
	}
}
