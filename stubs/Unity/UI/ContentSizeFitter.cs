// Stand-in for Unity's UnityEngine.UI.ContentSizeFitter: fitting sizes the object's RectTransform to the
// preferred size of the Text it carries (the only content the project fits).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ContentSizeFitter : UIBehaviour
	{
		Text FittedText()
		{
			var texts = GetComponents<Text>();
			return texts.Length > 0 ? texts[0] : null;
		}

		public virtual void SetLayoutHorizontal()
		{
			var text = FittedText();
			var rect = GetComponent<RectTransform>();
			if (text != null && rect != null)
				rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, text.preferredWidth);
		}

		public virtual void SetLayoutVertical()
		{
			var text = FittedText();
			var rect = GetComponent<RectTransform>();
			if (text != null && rect != null)
				rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, text.preferredHeight);
		}
	}
}
