using System;
using UnityEngine;

namespace Assets.Scripts.Effects
{
    /// <summary>
    /// A value carried from one end to the other over frames. It is added as a component to the object it animates:
    /// each frame (after the delay) it hands t = elapsed / duration, through the curve when given, to changeValue;
    /// at the end it removes itself and calls the callback.
    /// </summary>
    public class TransitionBase : MonoBehaviour
    {
        public enum Status
        {
            Initial,
            Running,
            Finished,
            Stopped
        }

        public Status status;

        /// <summary>
        /// Called once the transition has reached its end (not when it is stopped).
        /// </summary>
        public Action callback;

        internal object from;
        internal object to;
        internal float duration;
        internal float delay;
        internal AnimationCurve curve;
        internal Action<TransitionBase, float> changeValue;
        internal bool hideAtEnd;
        internal bool destroyAtEnd;

        private float elapsed;

        public T GetFrom<T>()
        {
            return (T)from;
        }

        public T GetTo<T>()
        {
            return (T)to;
        }

        internal bool IsRunning
        {
            get { return status == Status.Initial || status == Status.Running; }
        }

        private void Update()
        {
            if (!IsRunning)
            {
                return;
            }

            elapsed += Time.deltaTime;
            if (elapsed < delay)
            {
                return;
            }

            status = Status.Running;
            float t = duration > 0 ? (elapsed - delay) / duration : 1f;
            if (t > 1f)
            {
                t = 1f;
            }

            changeValue(this, curve != null ? curve.Evaluate(t) : t);

            if (t >= 1f)
            {
                Finish();
            }
        }

        private void Finish()
        {
            status = Status.Finished;
            Destroy(this);

            if (hideAtEnd)
            {
                gameObject.SetActive(false);
            }

            if (callback != null)
            {
                callback();
            }

            if (destroyAtEnd)
            {
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Stops where it is, without calling the callback.
        /// </summary>
        public void Stop()
        {
            if (IsRunning)
            {
                status = Status.Stopped;
                Destroy(this);
            }
        }
    }
}
