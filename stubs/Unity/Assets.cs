// Stand-in for the Unity engine: asset types (Sprite, Texture, Texture2D, AudioClip, TextAsset, RuntimeAnimatorController); blank placeholders hold no data.
namespace UnityEngine
{
	public class Texture : Object
	{
		internal int widthValue = 8, heightValue = 8;

		public virtual int width { get { return widthValue; } set { widthValue = value; } }
		public virtual int height { get { return heightValue; } set { heightValue = value; } }
	}

	public sealed class Texture2D : Texture
	{
		internal Texture2D() { }

		public Texture2D(int width, int height) { widthValue = width; heightValue = height; }
	}

	public sealed class Sprite : Object
	{
		internal Sprite() { }

		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { texture = texture, rect = rect, pivot = pivot };
		}
	}

	public sealed class AudioClip : Object
	{
		internal AudioClip() { }

		/// <summary>
		/// Always 0 here, unlike Unity, which gives the clip's length in seconds.
		/// </summary>
		public float length { get { return 0f; } }
	}

	public class TextAsset : Object
	{
		public TextAsset() { }

		public TextAsset(string text) { this.text = text; }

		public string text { get; private set; } = "";

		public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(text); } }
	}

	public class RuntimeAnimatorController : Object
	{
		protected RuntimeAnimatorController() { }
	}
}
