/*
 * Each method builds a new Vector2 from one replaced or shifted coordinate; the caller's value
 * never changes, because Vector2 is a struct passed by copy.
 */
using UnityEngine;

namespace Assets.Scripts.Unity
{
    /// <summary>
    /// Extension methods that give a changed copy of a Vector2.
    /// </summary>
    public static class ExVector2
    {
        public static Vector2 UpdateX(this Vector2 v, float x)
        {
            return new Vector2(x, v.y);
        }

        public static Vector2 UpdateY(this Vector2 v, float y)
        {
            return new Vector2(v.x, y);
        }

        /// <summary>
        /// Example: (1, 2).AddX(3) gives (4, 2), with y passed through unchanged.
        /// </summary>
        public static Vector2 AddX(this Vector2 v, float x)
        {
            return new Vector2(v.x + x, v.y);
        }

        public static Vector2 AddY(this Vector2 v, float y)
        {
            return new Vector2(v.x, v.y + y);
        }
    }
}
