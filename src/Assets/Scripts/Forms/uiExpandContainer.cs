using Assets.Scripts.Scenes.Shared.Layouts;
using UnityEngine;

namespace Assets.Scripts.Forms
{
    /// <summary>
    /// A box that grows taller to hold its active children stacked one below the other, never below its designed height.
    /// </summary>
    public class uiExpandContainer : MonoBehaviour
    {
        public Padding padding;

        private float minHeight = -1;

        public void Expand()
        {
            var rect = GetComponent<RectTransform>();
            if (minHeight < 0)
            {
                minHeight = rect.rect.height;
            }

            var height = padding.deltaHeight;
            for (int i = 0; i < rect.childCount; i++)
            {
                var child = rect.GetChild(i) as RectTransform;
                if (child != null && child.gameObject.activeSelf)
                {
                    height += child.rect.height;
                }
            }

            rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Mathf.Max(minHeight, height));
        }
    }
}
