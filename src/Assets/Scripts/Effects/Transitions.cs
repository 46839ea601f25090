using System;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Effects
{
    /// <summary>
    /// Starts transitions (fades, moves, any value) on game objects. Each runs over frames on the engine's time,
    /// as a component of the object (so it runs only while the object is active), and is returned so that the caller
    /// can watch its status or stop it.
    /// </summary>
    public static class Transitions
    {
        /// <summary>
        /// Activates the object and fades it in from transparent.
        /// </summary>
        /// <param name="toggleActive">Only FadeOut uses it; FadeIn always activates the object, which its fade needs to run.</param>
        public static TransitionBase FadeIn(GameObject go, float duration, AnimationCurve curve = null, float delay = 0, Action callback = null, bool toggleActive = true)
        {
            // Activate first: the fade runs as a component and only advances while its object is
            // active.
            go.SetActive(true);
            var group = AcquireGroup(go);
            // Starting from 0 makes the fade begin transparent even if the object was already
            // visible; FadeIn never hides the object at the end.
            group.alpha = 0f;
            return Fade(go, group, 1f, duration, curve, delay, callback, false);
        }

        /// <summary>
        /// Fades the object out to transparent.
        /// </summary>
        /// <param name="toggleActive">Deactivates the object at the end (callers that hide or destroy it themselves pass false).</param>
        public static TransitionBase FadeOut(GameObject go, float duration, AnimationCurve curve = null, float delay = 0, Action callback = null, bool toggleActive = true)
        {
            // The fade starts from the current alpha, so a half-faded object fades out from where
            // it stands.
            return Fade(go, AcquireGroup(go), 0f, duration, curve, delay, callback, toggleActive);
        }

        /// <summary>
        /// Fades the object from its alpha to the given one.
        /// </summary>
        internal static TransitionBase FadeTo(GameObject go, float alpha, float duration)
        {
            return Fade(go, AcquireGroup(go), alpha, duration, null, 0, null, false);
        }

        /// <summary>
        /// Moves the object (its anchored position) from where it is to the given position.
        /// </summary>
        /// <param name="relative">The position is an offset from where the object is.</param>
        /// <param name="hideAtEnd">Deactivates the object at the end.</param>
        /// <param name="destroyAtEnd">Destroys the object at the end.</param>
        /// <param name="showAtStart">Activates the object first.</param>
        public static TransitionBase MoveTo(GameObject go, Vector2 to, float duration, AnimationCurve curve = null, float delay = 0, Action callback = null,
            bool relative = false, bool hideAtEnd = false, bool destroyAtEnd = false, bool showAtStart = false)
        {
            if (showAtStart)
            {
                go.SetActive(true);
            }

            // The object needs a RectTransform; without one, reading the position fails here.
            var rect = go.GetComponent<RectTransform>();
            // The start is read now, not when the delay ends. With relative, from (100,0) and to
            // (0,50) gives a target of (100,50).
            var from = rect.anchoredPosition;
            if (relative)
            {
                to = from + to;
            }

            // Linear in v: at v = 0.5, from (0,0) to (100,50) gives (50,25). A curve value outside
            // 0..1 lands past the ends.
            var transition = Transit(go, from, to, duration, (t, v) => rect.anchoredPosition = from + (to - from) * v, curve, delay, callback);
            transition.hideAtEnd = hideAtEnd;
            transition.destroyAtEnd = destroyAtEnd;
            return transition;
        }

        /// <summary>
        /// Carries a value from one end to the other: changeValue gets the transition (GetFrom/GetTo give the ends)
        /// and the progress, 0 to 1.
        /// </summary>
        public static TransitionBase Transit<T>(GameObject go, T from, T to, float duration, Action<TransitionBase, float> changeValue, AnimationCurve curve = null, float delay = 0, Action callback = null)
        {
            return Add<TransitionBase>(go, from, to, duration, changeValue, curve, delay, callback);
        }

        /// <summary>
        /// Whether a transition is still running on the component's object.
        /// </summary>
        public static bool IsRunning(Component target)
        {
            return target.GetComponents<TransitionBase>().Any(m => m.IsRunning);
        }

        /// <summary>
        /// Stops the transitions running on the object (and on its children, when asked), without their callbacks;
        /// a stopped fade leaves its object whole (alpha 1), ready to be shown.
        /// </summary>
        public static void Clear(GameObject go, bool includeChildren)
        {
            // Passing true also reaches inactive children.
            var transitions = includeChildren ? go.GetComponentsInChildren<TransitionBase>(true) : go.GetComponents<TransitionBase>();
            foreach (var transition in transitions)
            {
                // Only a running fade has its alpha restored. A finished fade out keeps alpha 0.
                if (transition.IsRunning && transition is AlphaTransition)
                {
                    // Fade acquires a CanvasGroup before adding an AlphaTransition, so the group
                    // is there.
                    transition.GetComponent<CanvasGroup>().alpha = 1f;
                }
                transition.Stop();
            }
        }

        private static CanvasGroup AcquireGroup(GameObject go)
        {
            var group = go.GetComponent<CanvasGroup>();
            // Unity's != also treats a destroyed component as null; ?? would not, so it is not
            // used here.
            return group != null ? group : go.AddComponent<CanvasGroup>();
        }

        private static TransitionBase Fade(GameObject go, CanvasGroup group, float alpha, float duration, AnimationCurve curve, float delay, Action callback, bool hideAtEnd)
        {
            // Only fades are stopped, so that two do not fight over alpha; moves and Transit
            // values on the object keep running.
            foreach (var running in go.GetComponents<AlphaTransition>())
            {
                running.Stop();
            }

            // Read after the old fade stops. A fade out stopped at 0.4 and then FadeTo 1 runs from
            // 0.4 to 1.
            float from = group.alpha;
            var transition = Add<AlphaTransition>(go, from, alpha, duration, (t, v) => group.alpha = from + (alpha - from) * v, curve, delay, callback);
            if (hideAtEnd)
            {
                // hidden, it gets its alpha back, so that showing it again shows it whole
                transition.hideAtEnd = true;
                // This replaces the callback that Add set and wraps the caller's own, so alpha is
                // 1 before that callback runs.
                transition.callback = () =>
                {
                    group.alpha = 1f;
                    if (callback != null)
                    {
                        callback();
                    }
                };
            }
            return transition;
        }

        private static T Add<T>(GameObject go, object from, object to, float duration, Action<TransitionBase, float> changeValue, AnimationCurve curve, float delay, Action callback) where T : TransitionBase
        {
            // Every call adds a new component, so several transitions can sit on one object.
            var transition = go.AddComponent<T>();
            transition.from = from;
            transition.to = to;
            transition.duration = duration;
            transition.changeValue = changeValue;
            transition.curve = curve;
            transition.delay = delay;
            transition.callback = callback;
            return transition;
        }
    }
}
