/*
 * Shows a toast-style text notification that fades in, waits, and then fades out and hides itself.
 */
using Assets.Scripts.Effects;
using Assets.Scripts.Forms;
using Assets.Scripts.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Scenes.Root
{
    public class Notification : MonoBehaviour
    {
        public Text lblContent;
        public uiFitTextContainer fitText;

        /// <summary>
        /// Seconds the message stays up between fade-in and fade-out. Show(string) overwrites it on
        /// each call.
        /// </summary>
        public float waitTime = 3f;
        public ToastOptions options = null;

        public void SetPos(float y)
        {
            GetComponent<RectTransform>().AnchorPosY(y);
        }

        public void Show(ToastOptions options)
        {
            this.options = options;
            this.Show();
        }

        public void Show(string content, float waitTime = 3f)
        {
            this.waitTime = waitTime;
            this.Show();

            // The text is set and fitted after Show(). Any running timer is then stopped, so a new
            // message restarts the full wait instead of being hidden early by the earlier one.
            lblContent.text = content;
            fitText.Fit();
            StopAllCoroutines();
            StartCoroutine(WaitThenHide());
        }

        IEnumerator WaitThenHide()
        {
            Transitions.FadeIn(gameObject, 0.25f);
            yield return new WaitForSeconds(waitTime);
            Transitions.FadeOut(gameObject, 0.25f, null, 0f, () =>
            {
                this.Hide();
            }, false);
        }
    }
}
