using Assets.Scripts.Common.Extensions;
using System;
using System.Threading;

/// <summary>
/// Base thread
/// </summary>
namespace Assets.Scripts.API {
    /// <summary>
    /// Base for the reader and writer threads. Stopping is cooperative through IsAbortPending, and
    /// the thread is never killed.
    /// </summary>
    public abstract class ApiThread {
        private Thread thread;

        /// <summary>
        /// get is abort pending
        /// </summary>
        public bool IsAbortPending { get; private set; }

        /// <summary>
        /// get is alive
        /// </summary>
        public bool IsAlive {
            get { return (thread != null && thread.IsAlive); }
        }

        /// <summary>
        /// thread method to be override
        /// </summary>
        public abstract void DoWork();

        /// <summary>
        /// Event
        /// </summary>
        public event Action Completed;

        /// <summary>
        /// start thread
        /// </summary>
        public void Start() {
            // A run that is still alive is left alone. A finished thread can be started again.
            if (this.IsAlive) {
                return;
            }

            // thread body
            Action run = () => {
                // Normal end and exception both reach OnCompleted, so Completed is raised either
                // way. If OnCompleted itself throws after DoWork, the catch calls it a second time
                // with that exception.
                try {
                    // thread work
                    this.DoWork();

                    // events
                    this.OnCompleted();
                }
                catch (Exception e) {
                    // events
                    this.OnCompleted(e);
                }
            };

            // flag
            this.IsAbortPending = false;

            // thread
            this.thread              = new Thread(new ThreadStart(run));
            // IsAbortPending is cleared above so a new run is not stopped by an earlier abort. A
            // background thread does not keep the process alive on exit.
            this.thread.IsBackground = true;
            this.thread.Start();
        }

        /// <summary>
        /// abort thread
        /// </summary>
        public void Abort() {
            if (this.thread != null && this.thread.IsAlive) {
                // Only sets the flag and wakes any wait through OnAbort. DoWork has to check
                // IsAbortPending for the thread to stop.
                this.IsAbortPending = true;
                this.OnAbort();
            }
        }

        /// <summary>
        /// Event triger
        /// Triggered during abort
        /// </summary>
        protected virtual void OnAbort() { }

        /// <summary>
        /// wait til finished
        /// </summary>
        public void WaitTilFinished() {
            // Waits at most about one second, polling every 100 ms, and returns even if the thread
            // is still alive. That is roughly a dozen checks before it gives up.
            var start = DateTime.Now;
            while (this.IsAlive) {
                var elapsed = DateTime.Now.Subtract(start);
                if (elapsed.TotalSeconds > 1) {
                    break;
                }
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Event triger
        /// </summary>
        public virtual void OnCompleted(Exception e = null) {
            // event
            Completed.Raise();
        }
    }
}
