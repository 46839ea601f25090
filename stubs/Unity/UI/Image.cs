// Stand-in for Unity's UnityEngine.UI.Image: keeps its sprite and fill amount; SetNativeSize takes the sprite's size.
namespace UnityEngine.UI
{
	public class Image : MaskableGraphic
	{
		float m_FillAmount = 1f;

		public Sprite sprite { get; set; }

		public float fillAmount
		{
			get { return m_FillAmount; }
			set { m_FillAmount = Mathf.Clamp01(value); }
		}

		/// Sizes the RectTransform to the sprite's size, as Unity does.
		public override void SetNativeSize()
		{
			var rt = rectTransform;
			if (sprite == null || rt == null)
				return;
			rt.anchorMax = rt.anchorMin;
			// Unity also divides this size by pixels per unit; this stub does not.
			rt.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
		}
	}
}
