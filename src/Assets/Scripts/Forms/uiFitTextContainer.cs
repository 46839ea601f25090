/*
 * Sizes a text to its own preferred size and its box to the text plus padding. The width is set
 * first, capped at maxWidth, and the height is measured at that width.
 */
using Assets.Scripts.Scenes.Shared.Layouts;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Forms
{
    /// <summary>
    /// A box that takes the size of its text plus the padding, no wider than maxWidth (when above 0).
    /// </summary>
    public class uiFitTextContainer : MonoBehaviour
    {
        public Text text;
        public Padding padding;
        public float maxWidth;

        public void Fit()
        {
            var width = text.preferredWidth;
            if (maxWidth > 0 && width > maxWidth)
            {
                width = maxWidth;
            }

            text.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
            // This is read after the width is set because a wrapping text's preferred height
            // depends on its width. A capped width can add lines and make both the text and the
            // box taller.
            var height = text.preferredHeight;
            text.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);

            var rect = GetComponent<RectTransform>();
            rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width + padding.deltaWidth);
            rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height + padding.deltaHeight);
        }
    }
}
