// Stand-in for the TextMesh Pro plug-in (namespace TMPro): TMP_Text and TextMeshProUGUI keep their text,
// font size and alignment. Nothing is drawn.
using UnityEngine.UI;

namespace TMPro
{
	public enum TextAlignmentOptions
	{
		Left = 513,
		Center = 514,
		Right = 516,
	}

	public abstract class TMP_Text : MaskableGraphic
	{
		string m_Text = string.Empty;

		public virtual string text
		{
			get { return m_Text; }
			set { m_Text = value ?? string.Empty; }
		}

		public float fontSize { get; set; } = 36f;

		public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.Left;
	}

	public class TextMeshProUGUI : TMP_Text
	{
	}
}
