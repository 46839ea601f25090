/*
 * Base for page components. Unity's Awake calls OnFirstLoad once, and the default OnInit raises
 * Ready at once. Subclasses override these and call OnReady or OnClosed to raise the events. The
 * non-generic PageBase fixes Params to object.
 */
using Assets.Scripts.Unity;

using System;
using UnityEngine;

namespace Assets.Scripts.Scenes
{
    public class PageBase : PageBase<object>
    {
    }

    public class PageBase<T> : MonoBehaviour
    {
        public event Action Ready;

        public event Action Closed;

        protected virtual void OnReady()
        {
            this.Raise(Ready);
        }

        protected virtual void OnClosed()
        {
            this.Raise(Closed);
        }

        public string ID { get; set; }

        public T Params { get; set; }

        private void Awake()
        {
            OnFirstLoad();
        }

        protected virtual void OnFirstLoad()
        {
        }

        public virtual void OnInit()
        {
            OnReady();
        }
    }
}
