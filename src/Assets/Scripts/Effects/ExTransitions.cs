/*
 * Wraps the Transitions calls so they can be written as go.FadeIn() or go.MoveTo(...). Each method
 * passes its arguments straight through and returns the TransitionBase that Transitions gives
 * back.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Effects
{
    /// <summary>
    /// The transitions of <see cref="Transitions"/> as extension methods of GameObject.
    /// </summary>
    public static class ExTransitions
    {
        /// <summary>
        /// This quarter-second default is used by the fade and move methods. FadeTo has no default
        /// and needs an explicit duration.
        /// </summary>
        public const float DEFAULT_DURATION = 0.25f;

        public static TransitionBase FadeIn(this GameObject go, float duration = DEFAULT_DURATION, AnimationCurve curve = null, float delay = 0, Action callback = null)
        {
            return Transitions.FadeIn(go, duration, curve, delay, callback);
        }

        public static TransitionBase FadeOut(this GameObject go, float duration = DEFAULT_DURATION, AnimationCurve curve = null, float delay = 0, Action callback = null)
        {
            return Transitions.FadeOut(go, duration, curve, delay, callback);
        }

        public static TransitionBase FadeTo(this GameObject go, float alpha, float duration)
        {
            return Transitions.FadeTo(go, alpha, duration);
        }

        /// <summary>
        /// In TransitionBase.Finish, hideAtEnd deactivates the object before the callback runs, and
        /// destroyAtEnd destroys it after the callback.
        /// </summary>
        public static TransitionBase MoveTo(this GameObject go, Vector2 to, float duration = DEFAULT_DURATION, AnimationCurve curve = null, float delay = 0, Action callback = null,
            bool relative = false, bool hideAtEnd = false, bool destroyAtEnd = false, bool showAtStart = false)
        {
            return Transitions.MoveTo(go, to, duration, curve, delay, callback, relative, hideAtEnd, destroyAtEnd, showAtStart);
        }

        /// <summary>
        /// Stops the transitions running on the object (and on its children, when asked).
        /// </summary>
        public static void Clear(this GameObject go, bool includeChildren)
        {
            Transitions.Clear(go, includeChildren);
        }
    }
}
