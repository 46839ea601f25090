/*
 * Serializable settings for one callout: message, font size, width limit, auto-hide seconds,
 * alignment, and either a target component or a fixed canvas point.
 */
using Assets.Scripts.Scenes.Shared.Layouts;
using UnityEngine;

namespace Assets.Scripts.Scenes.Shared.Callouts
{
    [System.Serializable]
    public class CalloutOptions
    {
        public CalloutTypes Type;
        public CalloutAlignments Alignment;
        public int FontSize = 30;
        public string Message = "Test";
        public float MaxWidth = 300;
        public Padding Padding;
        public float Duration = 4.0f;
        public Component Target;
        public Vector2 TargetPos;
        public bool UseTargetPos;
    }
}
