/*
 * Shows a loading indicator through a phase machine checked in FixedUpdate. Start waits delay
 * seconds before showing it, and Stop hides it only once it has been shown for minAlive seconds. A
 * run still showing after maxAlive seconds stops by itself. Showing and hiding are paired with the
 * device's high and low performance calls.
 */
using UnityEngine;
using Assets.Scripts.Unity;

namespace Assets.Scripts.Scenes.Shared
{
    public class Loading : MonoBehaviour
    {
        public RectTransform loading;
        public float delay;

        private enum Phases
        {
            Waiting,
            Running,
            Stopping,
            Stopped
        }

        /// <summary>
        /// Starts as Stopped, so the first Start takes the delay path.
        /// </summary>
        private Phases phase = Phases.Stopped;
        private float waitUntil;
        private float runToAtLeast;
        private float runToAtMost;
        public float minAlive = 0.5f;
        public float maxAlive = 10f;

        private void FixedUpdate()
        {
            switch (phase)
            {
                case Phases.Waiting:
                    if (Time.time >= waitUntil)
                    {
                        StartActually();
                    }

                    break;
                case Phases.Running:
                    if (Time.time >= runToAtMost)
                    {
                        StopActually();
                    }

                    break;
                case Phases.Stopping:
                    if (Time.time >= runToAtLeast)
                    {
                        StopActually();
                    }

                    break;
            }
        }

        /// <summary>
        /// Unity also calls this as the Start message when the script first starts. Calling it
        /// while running or stopping cancels a pending stop and restarts the maxAlive timeout.
        /// While waiting, it leaves the pending delay as it is.
        /// </summary>
        public void Start()
        {
            if (phase == Phases.Stopped)
            {
                if (delay > 0)
                {
                    phase = Phases.Waiting;
                    waitUntil = Time.time + delay;
                }
                else
                {
                    StartActually();
                }
            }
            else if (phase == Phases.Running || phase == Phases.Stopping)
            {
                phase = Phases.Running;
                runToAtMost = Time.time + maxAlive;
            }

            this.Show();
        }

        private void StartActually()
        {
			Globals.Device.HighPerformance(this);
            phase = Phases.Running;
            loading.Show();
            runToAtLeast = Time.time + minAlive;
            runToAtMost = Time.time + maxAlive;
        }

        public void Stop()
        {
            if (phase == Phases.Stopped)
            {
                return;
            }

            // E.g. shown at time 10 with minAlive 0.5, a Stop at 10.2 enters Stopping, and
            // FixedUpdate hides the indicator at 10.5.
            if (Time.time > runToAtLeast)
            {
                StopActually();
            }
            else
            {
                phase = Phases.Stopping;
            }
        }

        private void StopActually()
        {
			Globals.Device.LowPerformance(this);
            phase = Phases.Stopped;
            this.Hide();
            loading.Hide();
        }

        public bool IsLoading()
        {
            return phase != Phases.Stopped;
        }
    }
}
