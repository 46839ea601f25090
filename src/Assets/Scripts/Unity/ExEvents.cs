using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Unity
{
    /// <summary>
    /// Extension methods that wire the UI events (clicks, changes) to handlers, and raise events from a host.
    /// </summary>
    public static class ExEvents
    {
        /// <summary>
        /// Hosts whose change handlers are suppressed (with the depth of nested SuppressEvents calls).
        /// </summary>
        private static readonly Dictionary<MonoBehaviour, int> suppressed = new Dictionary<MonoBehaviour, int>();

        #region Clicks

        /// <summary>
        /// Calls the handler when the target is clicked, playing the sound first when given.
        /// </summary>
        public static void OnClick(this Component target, Action handler, AudioClip sound = null)
        {
            AddClick(target, handler, sound, false);
        }

        /// <summary>
        /// Calls the handler when the target is clicked.
        /// </summary>
        /// <param name="replace">When true, the handlers wired before on the target are removed.</param>
        public static void OnClick(this Component host, Component target, Action handler, AudioClip sound = null, bool replace = false)
        {
            AddClick(target, handler, sound, replace);
        }

        /// <summary>
        /// Calls the handler with the data when the target is clicked, in place of the handlers wired before on the
        /// target (an item handed out again keeps only its new binding).
        /// </summary>
        public static void OnClick<T>(this Component host, Component target, T data, Action<T> handler)
        {
            AddClick(target, () => handler(data), null, true);
        }

        public static void OnClick<T>(this Component host, MonoBehaviour owner, Component target, T data, Action<T> handler)
        {
            AddClick(target, () => handler(data), null, false);
        }

        /// <summary>
        /// Calls the handler with the data and the target when the target is clicked.
        /// </summary>
        public static void OnClick<T>(this Component host, MonoBehaviour owner, Component target, T data, Action<T, Component> handler)
        {
            AddClick(target, () => handler(data, target), null, false);
        }

        private static void AddClick(Component target, Action handler, AudioClip sound, bool replace)
        {
            if (target == null || handler == null)
                return;

            var button = target.AcquireComponent<Button>();
            if (replace)
                button.onClick.RemoveAllListeners();

            button.onClick.AddListener(() =>
            {
                if (sound != null)
                    Globals.Audio.Play(sound);
                handler();
            });
        }

        #endregion

        #region Changes

        public static void OnChanged(this MonoBehaviour host, InputField field, Action<InputField, string> handler)
        {
            field.onValueChanged.AddListener(value =>
            {
                if (!IsSuppressed(host))
                    handler(field, value);
            });
        }

        public static void OnChanged(this MonoBehaviour host, Toggle toggle, Action<Toggle, bool> handler)
        {
            toggle.onValueChanged.AddListener(value =>
            {
                if (!IsSuppressed(host))
                    handler(toggle, value);
            });
        }

        public static void OnChanged<T>(this MonoBehaviour host, Toggle toggle, T data, Action<Toggle, bool, T> handler)
        {
            toggle.onValueChanged.AddListener(value =>
            {
                if (!IsSuppressed(host))
                    handler(toggle, value, data);
            });
        }

        public static void OnValueChanged(this MonoBehaviour host, Toggle toggle, Action<bool> handler)
        {
            toggle.onValueChanged.AddListener(value =>
            {
                if (!IsSuppressed(host))
                    handler(value);
            });
        }

        public static void OnValueChanged(this MonoBehaviour host, Slider slider, Action<float> handler)
        {
            slider.onValueChanged.AddListener(value =>
            {
                if (!IsSuppressed(host))
                    handler(value);
            });
        }

        /// <summary>
        /// Runs the action without calling the change handlers wired through this host.
        /// </summary>
        public static void SuppressEvents(this MonoBehaviour host, Action action)
        {
            int depth;
            suppressed.TryGetValue(host, out depth);
            suppressed[host] = depth + 1;
            try
            {
                action();
            }
            finally
            {
                if (depth == 0)
                    suppressed.Remove(host);
                else
                    suppressed[host] = depth;
            }
        }

        private static bool IsSuppressed(MonoBehaviour host)
        {
            return suppressed.ContainsKey(host);
        }

        #endregion

        #region Host

        /// <summary>
        /// Calls the action after the given seconds, on a coroutine of the host.
        /// </summary>
        public static void WaitThen(this MonoBehaviour host, float seconds, Action action)
        {
            host.StartCoroutine(WaitThenRoutine(seconds, action));
        }

        private static IEnumerator WaitThenRoutine(float seconds, Action action)
        {
            yield return new WaitForSeconds(seconds);
            action();
        }

        /// <summary>
        /// Invokes the event when it has handlers.
        /// </summary>
        public static void Raise(this Component host, Action e)
        {
            if (e != null)
                e();
        }

        public static void Raise<T>(this Component host, Action<T> e, T arg)
        {
            if (e != null)
                e(arg);
        }

        #endregion
    }
}
