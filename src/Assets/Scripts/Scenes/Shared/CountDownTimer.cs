/*
 * Counts down to a wall-clock deadline and reports the remaining and total time for a target
 * through a callback. Update, which the owner must call repeatedly, recomputes the remainder from
 * DateTime.Now and raises timedout once after the deadline passes. Pause stores the remainder and
 * Resume turns it back into a new deadline, so paused time is not counted. SetTime, Restart, Reset
 * and SetRemain install new values and clear the timed-out flag.
 */
using System;
using Assets.Scripts.Common.Extensions;

namespace Assets.Scripts.Scenes.Shared
{
    public class CountDownTimer<T>
    {
        private T target;
        private bool allowNegative;
        private bool enabled = false;
        private DateTime deadline;
        private TimeSpan remain;
        private TimeSpan total;
        private Action<T, TimeSpan, TimeSpan> callback;
        private Action timedout;
        private bool isTimedout;

        public bool IsRunning
        {
            get { return enabled; }
        }

        public CountDownTimer(T target, Action<T, TimeSpan, TimeSpan> callback, Action timedout = null)
        {
            this.target = target;
            this.callback = callback;
            this.timedout = timedout;
        }

        public void Update()
        {
            if (!enabled) return;

            remain = deadline.Subtract(DateTime.Now);

            // Example: a deadline that passed 2 s ago gives remain -2 s, reported as 0 unless
            // allowNegative is set. timedout fires only on the first such Update, until a reset
            // clears isTimedout.
            if (remain.TotalSeconds < 0)
            {
                if (!allowNegative)
                    remain = TimeSpan.FromSeconds(0);
                if (!isTimedout)
                {
                    isTimedout = true;
                    timedout.Raise();
                }
            }

            InvokeCallback();
        }

        public void InvokeCallback()
        {
            callback(target, remain, total);
        }

        public void Restart()
        {
            remain = total;
            deadline = DateTime.Now.Add(remain);
            isTimedout = false;
            Resume();
            InvokeCallback();
        }

        public void Resume()
        {
            if (!enabled)
            {
                enabled = true;
                deadline = DateTime.Now.Add(remain);
            }
        }

        public void Reset(TimeSpan maxValue = default(TimeSpan))
        {
            // Zero, or any value above total, restores the full total. With total 30 s, Reset()
            // and Reset(45 s) both give 30 s, while Reset(10 s) gives 10 s. The running state is
            // left unchanged.
            if (maxValue == default(TimeSpan) || maxValue > total)
                remain = total;
            else remain = maxValue;

            deadline = DateTime.Now.Add(remain);
            isTimedout = false;
            InvokeCallback();
        }

        public void Pause()
        {
            if (enabled)
            {
                enabled = false;
                remain = deadline.Subtract(DateTime.Now);
            }
        }

        public void SetTime(TimeSpan total, bool enabled = false)
        {
            this.total = total;
            this.remain = total;
            // This writes the field; the if below tests the parameter of the same name. The timer
            // is therefore stopped first and only resumed when the caller asks for it.
            this.enabled = false;
            isTimedout = false;
            if (enabled)
                Resume();
            InvokeCallback();
        }

        public void SetRemain(TimeSpan remain)
        {
            this.remain = remain;
            deadline = DateTime.Now.Add(this.remain);
            InvokeCallback();
            isTimedout = false;
        }

        public TimeSpan GetRemain()
        {
            // While running, the live value comes from the deadline, because the stored remain
            // only changes in Update, Pause and the setters.
            if (enabled)
                return deadline.Subtract(DateTime.Now);
            return remain;
       }
    }
}
