using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Common.Extensions;

/// <summary>
/// base thread with event queue
/// </summary>
namespace Assets.Scripts.API {
    public abstract class ApiThreadEvent : ApiThread {
        /// <summary>
        /// Queue&lt;T&gt; is not thread-safe, so each method below takes this one lock.
        /// </summary>
        private object lo = new object();

        /// <summary>
        /// constructor
        /// </summary>
        public ApiThreadEvent() {
            this.EventQueue = new Queue<ApiEvent>();
        }

        /// <summary>
        /// get event queue
        /// </summary>
        public Queue<ApiEvent> EventQueue { get; private set; }

        /// <summary>
        /// Dequeue event
        /// </summary>
        public ApiEvent DequeueEvent() {
            lock (this.lo) {
                // Returns null instead of throwing when empty. The count check and the dequeue
                // share one lock, so no other thread can empty the queue between them.
                return (this.EventQueue.Count == 0) ? null : this.EventQueue.Dequeue();
            }
        }

        /// <summary>
        /// enqueue
        /// </summary>
        public void EnqueueEvent(ApiEvent p) {
            lock (this.lo) {
                this.EventQueue.Enqueue(p);
            }
        }

        /// <summary>
        /// clear events
        /// </summary>
        public void ClearEvents() {
            lock (this.lo) {
                this.EventQueue.Clear();
            }
        }
    }
}
