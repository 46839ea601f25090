/*
 * Sizes a notification box to its text. The text rect is widened to maxWidth, and the canvas and
 * the text's ContentSizeFitter are updated at once. The box then takes the text's preferred size
 * plus padding, with the width capped at maxWidth.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts;
using Assets.Scripts.Unity;
using Assets.Scripts.Scenes.Shared.Layouts;

namespace Assets.Scripts.Scenes.Shared.Notifications
{
    public class NotifyItem : MonoBehaviour
    {
        public Text text;
        public Padding padding;
        public string content;
        public float maxWidth = 500;
        public float duration = 5f;

        private ComponentCache cc = new ComponentCache();

        public void FitSize()
        {
            var rt = this.cc.GetComponent<RectTransform>(this);
            var textRt = this.cc.GetComponent<RectTransform>(this.text);
            textRt.Width(this.maxWidth);

            Canvas.ForceUpdateCanvases();
            var fitter = this.cc.GetComponent<ContentSizeFitter>(this.text);
            fitter.enabled = true;
            fitter.SetLayoutHorizontal();
            fitter.SetLayoutVertical();

            // E.g. preferred width 620, maxWidth 500 and 10 padding on each side give a box 520
            // wide.
            rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Mathf.Min(text.preferredWidth, this.maxWidth) + this.padding.left + this.padding.right);
            rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, this.text.preferredHeight + this.padding.top + this.padding.bottom);
        }
    }
}
