/*
 * Scrolls queued text messages across a strip, one at a time. Resume opens the strip with a fade
 * and a widening transition. Then the Process coroutine moves each message from the right edge
 * past the left and restarts itself from the move's callback until the queue is empty, when the
 * strip narrows and fades out. Pause breaks this chain, queues the showing message again and hides
 * the strip.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Common.Extensions;
using Assets.Scripts.Effects;
using Assets.Scripts.Unity;

namespace Assets.Scripts.Scenes.Shared.Notifications
{
    public class MarqueeController : MonoBehaviour
    {
        private const int WIDTH_MIN = 30;
        private const int WIDTH_PREFERRED = 630;
        public Text txtContent;
        private int posY;
        private int width;

        private RectTransform rect;

        /// <summary>
        /// Scroll speed in units per second; Process divides the travel distance by it to get a
        /// duration.
        /// </summary>
        private float speed = 130;
        private Queue<string> texts = new Queue<string>();
        private ContentSizeFitter textFitter;

        /// <summary>
        /// The transition in progress, whether fade, width change or text move; Resume branches on
        /// it and Pause stops it.
        /// </summary>
        private TransitionBase movingTransition;

        private Coroutine currentCoroutine;

        void Awake()
        {
            if (!this.rect)
            {
                this.rect = this.GetComponent<RectTransform>();
            }
            this.textFitter = this.txtContent.GetComponent<ContentSizeFitter>();
            this.txtContent.text = string.Empty;
        }

        public void Pause()
        {
            // The text on screen is queued again at the back, so after resuming it plays after the
            // messages already waiting.
            if (this.movingTransition && !this.txtContent.text.IsNullOrWhitespace())
            {
                this.texts.Enqueue(this.txtContent.text);
            }
            
            if(this.movingTransition)
            {
                // The callback is dropped before stopping so that nothing chained to it runs
                // afterwards.
                this.movingTransition.callback = null;
                this.movingTransition.Stop();
            }
            this.movingTransition = null;

            if (this.currentCoroutine != null)
            {
                StopCoroutine(this.currentCoroutine);
            }
            this.currentCoroutine = null;
            this.txtContent.text = string.Empty;
            if(this.rect)
            {
                // Drops the strip down by its own height and narrows it to WIDTH_MIN; Resume's
                // SetPos restores the vertical position.
                this.rect.anchoredPosition = this.rect.anchoredPosition.UpdateY(-this.rect.sizeDelta.y);
                this.rect.sizeDelta = this.rect.sizeDelta.UpdateX(WIDTH_MIN);
            }
            
            this.txtContent.rectTransform.anchoredPosition = 
                this.txtContent.rectTransform.anchoredPosition.UpdateX(this.width);
            this.txtContent.text = string.Empty;
            this.gameObject.SetActive(false);
        }

        public void Clear()
        {
            if (this.texts != null)
            {
                this.texts.Clear();
            }
        }

        /// <summary>
        /// Position and width are applied even when the queue is empty and nothing is shown.
        /// </summary>
        public void Resume(int posY, int width = WIDTH_PREFERRED)
        {
            this.SetPos(posY);
            this.width = width;
            if (this.texts.Count == 0)
            {
                return;
            }

            // From hidden: fade in over 0.25 s after a 2 s delay, then widen from WIDTH_MIN to
            // width over 0.25 s. Process starts only if the object is still active, since Pause
            // may have deactivated it in the meantime.
            if (this.gameObject.activeSelf == false)
            {
                this.movingTransition = Transitions.FadeIn(this.gameObject, 0.25f, delay: 2, callback: () => 
                {
                    this.movingTransition = Transitions.Transit<float>(
                        this.gameObject,
                        from: WIDTH_MIN,
                        to: this.width,
                        duration: 0.25f,
                        changeValue: (t, v) =>
                        {
                            float from = t.GetFrom<float>();
                            float to = t.GetTo<float>();
                            float value = from + (to - from) * v;
                            this.rect.sizeDelta = new Vector2(value, this.rect.sizeDelta.y);
                        },
                        callback: () => 
                        {
                            if (this.gameObject.activeSelf)
                            {
                                this.currentCoroutine = StartCoroutine(Process());
                            }
                        });
                });
            }
            else if (this.movingTransition is AlphaTransition)
            {
                // During a fade the strip is reset and hidden, so the recursive call takes the
                // hidden branch above.
                this.rect.sizeDelta = new Vector2(WIDTH_MIN, this.rect.sizeDelta.y);
                this.gameObject.SetActive(false);
                this.Resume(this.posY, WIDTH_PREFERRED);
            }
            else if (!this.movingTransition)
            {
                // Starts Process at once when no transition is in progress. While a move or width
                // transition runs, the call only updates position and width.
                this.currentCoroutine = StartCoroutine(Process());
            }
        }

        /// <summary>
        /// Queues the text loop times, so by default a message scrolls past three times; setshow
        /// false only queues it.
        /// </summary>
        public void ShowInform(string text, int loop = 3, bool setshow = true)
        {
            for (int i = 0; i < loop; i++)
            {
                this.texts.Enqueue(text);
            }

            if (setshow)
            {
                Resume(this.posY);
            }
        }

        private IEnumerator Process()
        {
            if (this.movingTransition && this.movingTransition.status == TransitionBase.Status.Initial)
            {
                yield return new WaitForEndOfFrame();
            }

            if (this.texts != null && this.texts.Count > 0)
            {
                // The fitter is applied at once so that sizeDelta.x holds the new text's width
                // before the move is computed.
                this.txtContent.text = this.texts.Dequeue();
                this.textFitter.SetLayoutHorizontal();

                this.txtContent.rectTransform.anchoredPosition = new Vector2(this.width, this.txtContent.rectTransform.anchoredPosition.y);

                // Moves the text from x = width to minus its own width. The duration is (text
                // width + 2 × strip width) / speed, e.g. (370 + 2 × 630) / 130 ≈ 12.5 s.
                this.movingTransition = Transitions.MoveTo(
                    this.txtContent.gameObject,
                    new Vector2(-(this.txtContent.rectTransform.sizeDelta.x), this.txtContent.rectTransform.anchoredPosition.y),
                    (this.txtContent.rectTransform.sizeDelta.x + rect.sizeDelta.x * 2) / this.speed,
                    callback: () =>
                    {
                        // Each finished move clears the text, returns it to the right edge and
                        // runs Process again for the next message.
                        this.txtContent.text = string.Empty;
                        this.txtContent.rectTransform.anchoredPosition = new Vector2(this.width, this.txtContent.rectTransform.anchoredPosition.y);
                        this.currentCoroutine = StartCoroutine(Process());
                    });
            }
            else if (this.gameObject.activeSelf)
            {
                // With the queue empty, the strip narrows from width to WIDTH_MIN and then fades
                // out, and movingTransition ends as null.
                this.movingTransition = Transitions.Transit<float>(this.gameObject,
                    from: this.width,
                    to: WIDTH_MIN,
                    duration: 0.25f,
                    changeValue: (t, v) =>
                    {
                        float from = t.GetFrom<float>();
                        float to = t.GetTo<float>();
                        float value = from + (to - from) * v;
                        this.rect.sizeDelta = new Vector2(value, this.rect.sizeDelta.y);
                    },
                    callback: () =>
                {
                    this.movingTransition = Transitions.FadeOut(this.gameObject, 0.25f, callback: () =>
                    {
                        this.movingTransition = null;
                    });
                });
            }

        }

        /// <summary>
        /// Fetches the RectTransform if Awake has not set it yet.
        /// </summary>
        internal void SetPos(int y)
        {
            this.posY = y;
            if (!this.rect)
            {
                this.rect = this.GetComponent<RectTransform>();
            }

            this.rect.anchoredPosition = new Vector2(this.rect.anchoredPosition.x, this.posY);
        }
    }
}
