/*
 * Drives a reward chest from a countdown. UpdateTimer uses the sign of the server's remaining time
 * to choose the state: counting, ready or locked. The timer writes the formatted remaining time
 * into the label on each tick and calls Ready when it ends. Receiving plays a three-second
 * animation; state requests made meanwhile are parked in nextState and applied when it ends. Awake
 * must run before UpdateTimer or ResumeState's callers, since it creates ChestTimer.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Scenes.Shared;
using Assets.Scripts.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Scenes.InGameNew
{
    public class GameChest : MonoBehaviour
    {
        public Text lblRemainTime;
        public Button btnChest;
        public Animator animator;

        ChestStates state = ChestStates.Counting;
        /// <summary>
        /// Holds the last state requested while Receiving. It is not reset after use, so it starts
        /// as Counting and otherwise keeps the last deferred request.
        /// </summary>
        ChestStates nextState = ChestStates.Counting;

        public CountDownTimer<Text> ChestTimer { get; private set; }

        public bool IsLocked
        {
            get { return state == ChestStates.Locked; }
        }

        void Awake()
        {
            ChestTimer =
                new CountDownTimer<Text>(
                    lblRemainTime,
                    (target, remain, total) =>
                    {
                        target.text = Globals.Formats.TimeDetail(remain);
                    },
                    () =>
                    {
                        Ready();
                    });
        }

        public void Receive(int reward)
        {
            StartCoroutine(ReceiveCoroutine());
        }

        /// <summary>
        /// While Receiving, only records the request; otherwise switches state and fires the
        /// animator trigger.
        /// </summary>
        public void Ready()
        {
            if (state != ChestStates.Receiving)
            {
                state = ChestStates.Ready;
                animator.SetTrigger("ready");
            }
            else
            {
                nextState = ChestStates.Ready;
            }
        }

        void ResumeCounting()
        {
            if (state != ChestStates.Receiving)
            {
                state = ChestStates.Counting;
                animator.SetTrigger("idle");
            }
            else
            {
                nextState = ChestStates.Counting;
            }
        }

        void Lock()
        {
            if (state != ChestStates.Receiving)
            {
                state = ChestStates.Locked;
                animator.SetTrigger("idle");
            }
            else
            {
                nextState = ChestStates.Locked;
            }
        }

        /// <summary>
        /// The trigger fires before the state becomes Receiving. After three seconds the parked
        /// state is applied, and ResumeState replays its trigger now that the chest is no longer
        /// Receiving.
        /// </summary>
        System.Collections.IEnumerator ReceiveCoroutine()
        {
            Globals.Audio.Bonus();
            animator.SetTrigger("receive");
            state = ChestStates.Receiving;
            yield return new WaitForSeconds(3F);
            state = nextState;
            ResumeState();
        }

        public void UpdateTimer(TimeSpan remainTime, bool isPlaying)
        {
            // Example: 90 s remaining sets the timer, redraws the label at once, resumes counting
            // only if isPlaying, and returns to Counting.
            if (remainTime.TotalSeconds > 0)
            {
                ChestTimer.SetRemain(remainTime);
                ChestTimer.InvokeCallback();
                if (isPlaying)
                {
                    ChestTimer.Resume();
                }
                ResumeCounting();
            }
            else if (remainTime.TotalSeconds == 0)
            {
                Ready();
                ChestTimer.SetRemain(remainTime);
                ChestTimer.Pause();
            }
            else
            {
                // A negative remaining time locks the chest and blanks the label.
                Lock();
                ChestTimer.Pause();
                lblRemainTime.text = String.Empty;
            }
        }

        public void ResumeState()
        {
            // Receiving has no case, so calling this mid-animation changes nothing.
            switch (state)
            {
                case ChestStates.Counting:
                    ResumeCounting();
                    break;
                case ChestStates.Ready:
                    Ready();
                    break;
                case ChestStates.Locked:
                    Lock();
                    break;
            }
        }

        public enum ChestStates
        {
            Counting,
            Ready,
            Receiving,
            Locked,
        }
    }
}
