/*
 * Moves a ScrollRect's view to either end of its content; both methods also set horizontal
 * position to 0.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Unity
{
    public static class ExScrollRect
    {
        public static void ScrollToTop(this ScrollRect target)
        {
            // Normalized y of 1 is the top, 0 the bottom.
            target.normalizedPosition = new Vector2(0f, 1f);
        }

        public static void ScrollToBottom(this ScrollRect target)
        {
            target.normalizedPosition = new Vector2(0f, 0f);
        }
    }
}
