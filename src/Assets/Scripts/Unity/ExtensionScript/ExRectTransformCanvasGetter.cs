using UnityEngine;

namespace Assets.Scripts.Unity
{
    /// <summary>
    /// The parent and canvas geometry of a RectTransform. Positions follow ExRectTransform: x from the left
    /// and y from the top of the parent; canvas positions are the same measured on the canvas (the topmost RectTransform).
    /// </summary>
    public static class ExRectTransformCanvasGetter
    {
        public static float ParentWidth(this RectTransform r)
        {
            var parent = r.parent as RectTransform;
            return parent != null ? parent.rect.width : 0f;
        }

        public static float ParentHeight(this RectTransform r)
        {
            var parent = r.parent as RectTransform;
            return parent != null ? parent.rect.height : 0f;
        }

        public static float CanvasWidth(this RectTransform r)
        {
            return Canvas(r).rect.width;
        }

        public static float CanvasHeight(this RectTransform r)
        {
            return Canvas(r).rect.height;
        }

        /// <summary>
        /// Converts a position local to the parent of the RectTransform into a canvas position.
        /// </summary>
        public static Vector2 CanvasPos(this RectTransform r, Vector2 local)
        {
            return local + ParentOffset(r);
        }

        /// <summary>
        /// Converts a canvas position into a position local to the parent of the RectTransform.
        /// </summary>
        public static Vector2 LocalPos(this RectTransform r, Vector2 canvas)
        {
            return canvas - ParentOffset(r);
        }

        public static Rect CanvasBound(this RectTransform r, Rect localBound)
        {
            var p = r.CanvasPos(new Vector2(localBound.xMin, localBound.yMin));
            return new Rect(p.x, p.y, localBound.width, localBound.height);
        }

        public static Rect LocalBound(this RectTransform r, Rect canvasBound)
        {
            var p = r.LocalPos(new Vector2(canvasBound.xMin, canvasBound.yMin));
            return new Rect(p.x, p.y, canvasBound.width, canvasBound.height);
        }

        /// <summary>
        /// The topmost RectTransform above (or at) r.
        /// </summary>
        private static RectTransform Canvas(RectTransform r)
        {
            var canvas = r;
            var parent = r.parent as RectTransform;
            while (parent != null)
            {
                canvas = parent;
                parent = parent.parent as RectTransform;
            }
            return canvas;
        }

        /// <summary>
        /// The position of the parent of r on the canvas: the sum of the left and top offsets of every parent below the canvas.
        /// </summary>
        private static Vector2 ParentOffset(RectTransform r)
        {
            var offset = Vector2.zero;
            var p = r.parent as RectTransform;
            while (p != null && p.parent as RectTransform != null)
            {
                offset += new Vector2(p.Left(), p.Top());
                p = p.parent as RectTransform;
            }
            return offset;
        }
    }
}
