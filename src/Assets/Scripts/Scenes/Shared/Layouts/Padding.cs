/*
 * Serializable edge insets for layouts; deltaWidth and deltaHeight sum opposite sides, so left 10
 * and right 6 give a deltaWidth of 16.
 */
using UnityEngine;

namespace Assets.Scripts.Scenes.Shared.Layouts
{
    [System.Serializable]
    public struct Padding
    {
        public float left;
        public float top;
        public float right;
        public float bottom;

        public float deltaWidth
        {
            get
            {
                return left + right;
            }
        }

        public float deltaHeight
        {
            get
            {
                return top + bottom;
            }
        }
    }
}
