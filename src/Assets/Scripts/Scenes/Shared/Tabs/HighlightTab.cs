/*
 * Marks the selected tab by restoring full opacity and a white tint, and dims the others to
 * inactiveAlpha with the color tint. Each effect runs only when its setting differs from the
 * neutral value (alpha 1, white), so untouched settings add no components.
 */
using Assets.Scripts.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Scenes.Shared.Tabs
{
    public class HighlightTab : TabBase
    {
        public float inactiveAlpha = 0.73f;
        public Color color = Color.white;

        protected override void Highlight(Button tab)
        {
            if (inactiveAlpha != 1f)
                tab.AcquireComponent<CanvasGroup>().alpha = 1f;
            if (color != Color.white)
                tab.AcquireComponent<Image>().color = Color.white;
        }

        protected override void Unhighlight(Button tab)
        {
            if (inactiveAlpha != 1f)
                tab.AcquireComponent<CanvasGroup>().alpha = inactiveAlpha;
            if (color != Color.white)
                tab.AcquireComponent<Image>().color = color;
        }
    }
}
