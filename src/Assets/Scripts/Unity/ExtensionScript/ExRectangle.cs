/*
 * Returns a new Rect with one edge replaced through MinMaxRect and the other three kept, so only
 * width or height changes.
 */
using UnityEngine;

namespace Assets.Scripts.Unity
{
    public static class ExRectangle
    {
        public static Rect Left(this Rect r, float value)
        {
            return Rect.MinMaxRect(value, r.yMin, r.xMax, r.yMax);
        }
        public static Rect Right(this Rect r, float value)
        {
            return Rect.MinMaxRect(r.xMin, r.yMin, value, r.yMax);
        }
        /// <summary>
        /// Top replaces yMin and Bottom replaces yMax; e.g. Rect(0,10,50,20).Top(5) spans y 5 to
        /// 30, height 25.
        /// </summary>
        public static Rect Top(this Rect r, float value)
        {
            return Rect.MinMaxRect(r.xMin, value, r.xMax, r.yMax);
        }
        public static Rect Bottom(this Rect r, float value)
        {
            return Rect.MinMaxRect(r.xMin, r.yMin, r.xMax, value);
        }
    }
}
