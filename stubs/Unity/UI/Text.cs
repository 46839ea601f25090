// Stand-in for Unity's UnityEngine.UI.Text: keeps its text and settings. Its preferred size is measured
// with the TextGenerator stand-in's plain estimate, as no font is rendered here.
namespace UnityEngine.UI
{
	public class Text : MaskableGraphic
	{
		string m_Text = string.Empty;
		TextGenerator m_LayoutGenerator;

		public virtual string text
		{
			get { return m_Text; }
			set { m_Text = value ?? string.Empty; }
		}

		public int fontSize { get; set; } = 14;

		public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;

		public bool resizeTextForBestFit { get; set; }

		public float pixelsPerUnit
		{
			get { return 1f; }
		}

		public TextGenerator cachedTextGeneratorForLayout
		{
			get { return m_LayoutGenerator ?? (m_LayoutGenerator = new TextGenerator()); }
		}

		public TextGenerationSettings GetGenerationSettings(Vector2 extents)
		{
			var settings = new TextGenerationSettings();
			settings.fontSize = fontSize;
			settings.richText = true;
			settings.scaleFactor = pixelsPerUnit;
			return settings;
		}

		public virtual float preferredWidth
		{
			get { return cachedTextGeneratorForLayout.GetPreferredWidth(m_Text, GetGenerationSettings(Vector2.zero)) / pixelsPerUnit; }
		}

		public virtual float preferredHeight
		{
			get { return cachedTextGeneratorForLayout.GetPreferredHeight(m_Text, GetGenerationSettings(Vector2.zero)) / pixelsPerUnit; }
		}
	}
}
