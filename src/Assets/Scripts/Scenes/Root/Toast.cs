/*
 * Shows short messages through one shared callout, either centred by default, on a component, or
 * at a canvas position. The top, bottom and middle variants turn an offset into a horizontally
 * centred point. All variants write into the same callout.options object before showing it.
 */
using UnityEngine;
using Assets.Scripts.Scenes.Shared.Callouts;

namespace Assets.Scripts.Scenes.Root
{
    public class Toast : MonoBehaviour
    {
        public Callout callout;
        private const float DEFAULT_DURATION = 4;

        public void Show(string message, float duration = DEFAULT_DURATION)
        {
            callout.options.Message = message;
            callout.options.Duration = duration;
            // With no target and UseTargetPos off, the callout uses its own default placement.
            callout.options.Target = null;
            callout.options.UseTargetPos = false;//By default.

            callout.Show(callout.options);
        }

        public void ShowTop(float top, string message, float duration = DEFAULT_DURATION)
        {
            ShowAt(GetTopPos(top), message, duration);
        }

        public void ShowBottom(float bottom, string message, float duration = DEFAULT_DURATION)
        {
            ShowAt(GetBottomPos(bottom), message, duration);
        }

        public void ShowMiddle(float middle, string message, float duration = DEFAULT_DURATION)
        {
            ShowAt(GetMiddlePos(middle), message, duration);
        }

        /// <summary>
        /// UseTargetPos is not set here; because options is reused, it keeps whatever the previous
        /// call left.
        /// </summary>
        public void ShowAt(Component target, string message, float duration = DEFAULT_DURATION)
        {
            callout.options.Message = message;
            callout.options.Duration = duration;
            callout.options.Target = target;

            callout.Show(callout.options);
        }

        public void ShowAt(Vector2 pos, string message, float duration = DEFAULT_DURATION)
        {
            callout.options.Message = message;
            callout.options.Duration = duration;
            callout.options.Target = null;
            callout.options.TargetPos = pos;
            callout.options.UseTargetPos = true;

            callout.Show(callout.options);
        }

        public void Close()
        {
            callout.Close();
        }

        private Vector2 GetTopPos(float top)
        {
            return new Vector2(GetCanvasWidth() / 2, top);
        }

        private Vector2 GetBottomPos(float bottom)
        {
            // Measured up from the canvas bottom: a bottom of 100 gives y = CANVAS_HEIGHT - 100.
            return new Vector2(GetCanvasWidth() / 2, Globals.CANVAS_HEIGHT - bottom);
        }

        private Vector2 GetMiddlePos(float middle)
        {
            // Offset from a fixed 568 rather than the canvas height; a middle of 100 gives y =
            // 468.
            return new Vector2(GetCanvasWidth() / 2, 568 - middle);
        }

        /// <summary>
        /// Scales the canvas height by the screen aspect, e.g. a height of 1000 on a 2000x1000
        /// screen gives 2000.
        /// </summary>
        private float GetCanvasWidth()
        {
            return Globals.CANVAS_HEIGHT * Screen.width / Screen.height;
        }
    }
}
