using Assets.Scripts.Scenes.Shared.Layouts;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Forms
{
    /// <summary>
    /// A box (such as the body of a message dialog) that grows taller when its text needs more room than its designed height.
    /// </summary>
    public class uiExpandableContainer : MonoBehaviour
    {
        public Text text;
        public Padding padding;

        private float minHeight = -1;

        public void Expand()
        {
            var rect = GetComponent<RectTransform>();
            if (minHeight < 0)
            {
                minHeight = rect.rect.height;
            }

            rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Mathf.Max(minHeight, text.preferredHeight + padding.deltaHeight));
        }
    }
}
