// Stand-in for Unity's UnityEngine.TextGenerator and TextGenerationSettings (the text layout of uGUI).
// No font is loaded here: a glyph is taken to be half an em wide and a line 1.15 em high, and rich-text
// tags such as <b> or <color=#..> take no room.
using System.Text.RegularExpressions;

namespace UnityEngine
{
	public struct TextGenerationSettings
	{
		public int fontSize;
		public bool richText;
		public float scaleFactor;
	}

	public sealed class TextGenerator
	{
		const float GlyphWidth = 0.5f;
		const float LineHeight = 1.15f;
		static readonly Regex Tags = new Regex("</?(b|i|size|color|material|quad)(=[^>]*)?>");

		static string[] Lines(string str, TextGenerationSettings settings)
		{
			str = str ?? string.Empty;
			if (settings.richText)
				str = Tags.Replace(str, string.Empty);
			return str.Replace("\r\n", "\n").Split('\n');
		}

		static float Pixels(TextGenerationSettings settings)
		{
			return settings.fontSize * (settings.scaleFactor > 0 ? settings.scaleFactor : 1f);
		}

		public float GetPreferredWidth(string str, TextGenerationSettings settings)
		{
			var longest = 0;
			foreach (var line in Lines(str, settings))
				if (line.Length > longest)
					longest = line.Length;
			return longest * GlyphWidth * Pixels(settings);
		}

		internal float GetPreferredHeight(string str, TextGenerationSettings settings)
		{
			return Lines(str, settings).Length * LineHeight * Pixels(settings);
		}
	}
}
