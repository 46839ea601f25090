/*
 * Shows a text callout next to a UI target or a canvas point, fades it in and out, and can hide it
 * after a set time. Every Show overload ends in Show(CalloutOptions), which fades in, calls Apply
 * and starts the auto-hide timer. Apply sets the arrow, the background mirror, the label text, and
 * the pivot and anchors from the alignment. It then places the callout against the target and
 * calls Flip, which may swap top and bottom and run Apply once more. The options object is shared
 * state that every step reads, and Close starts the fade-out that ends by destroying or hiding the
 * object.
 */
using Assets.Scripts.Effects;
using Assets.Scripts.Forms;
using Assets.Scripts.Unity;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Scenes.Shared.Callouts
{
    public class Callout : MonoBehaviour, IAppliable
    {
        public GameObject lblContent;
        public RectTransform imgBackground;
        public RectTransform imgArrow;
        public uiFitTextContainer fitText;
        public CalloutOptions options;
        /// <summary>
        /// Set by Close and cleared by Show, so repeated Close calls during one fade-out do
        /// nothing.
        /// </summary>
        bool hiding = false;
        /// <summary>
        /// True while Flip re-runs Apply, so the nested Flip call cannot flip the callout back.
        /// </summary>
        bool flipping = false;
        /// <summary>
        /// Chooses whether the fade-out callback destroys the object or only hides it so it can be
        /// shown again.
        /// </summary>
        public bool destroyWhenHide = true;

        public void Show(string message)
        {
            // The overloads write into the current options object, so any caller holding that same
            // instance sees the change; fields not passed keep their earlier values.
            options.Message = message;

            Show(options);
        }

        public void Show(string message, CalloutAlignments alignment)
        {
            options.Message = message;
            options.Alignment = alignment;

            Show(options);
        }

        public void Show(string message, CalloutAlignments alignment, float duration)
        {
            options.Message = message;
            options.Alignment = alignment;
            options.Duration = duration;

            Show(options);
        }

        public void Show(CalloutOptions options)
        {
            this.options = options;

            Transitions.FadeIn(gameObject, 0.25f, null, 0f, null, false);

            Apply();

            // Cleared after Apply, so a callout that was fading out can be closed again.
            hiding = false;

            // Cancels the timer from an earlier Show, so it cannot close this newer message early.
            StopAllCoroutines();

            // A Duration of zero or less keeps the callout until Close is called; Unity cannot
            // start a coroutine on an inactive object, hence the active check.
            if (this.options.Duration > 0 && gameObject.activeInHierarchy)
                StartCoroutine(WaitAndHide());
        }

        void Flip()
        {
            var rt = GetComponent<RectTransform>();
            var bound = ExRectTransformCanvasGetter.CanvasBound(rt, ExRectTransform.Bound(rt));

            // Only the lower edge is checked, and the flag stops recursion because the Apply below
            // calls Flip again. Example: a TopCenter callout whose bound has yMin -12 becomes
            // BottomCenter and is laid out once more.
            if (bound.yMin < 0 && !flipping)
            {
                options.Alignment = Flip(options.Alignment);

                flipping = true;
                Apply();
                flipping = false;
            }
        }

        /// <summary>
        /// Swaps top and bottom but keeps the column; MiddleCenter and any other value come back
        /// unchanged.
        /// </summary>
        CalloutAlignments Flip(CalloutAlignments alignment)
        {
            switch (alignment)
            {
                case CalloutAlignments.TopLeft: return CalloutAlignments.BottomLeft;
                case CalloutAlignments.TopCenter: return CalloutAlignments.BottomCenter;
                case CalloutAlignments.TopRight: return CalloutAlignments.BottomRight;
                case CalloutAlignments.BottomLeft: return CalloutAlignments.TopLeft;
                case CalloutAlignments.BottomCenter: return CalloutAlignments.TopCenter;
                case CalloutAlignments.BottomRight: return CalloutAlignments.TopRight;
                default: return alignment;
            }
        }

        IEnumerator WaitAndHide()
        {
            yield return new WaitForSeconds(options.Duration);

            Close();
        }

        void UpdatePos()
        {
            // A target component takes precedence over TargetPos; with neither set, the position
            // is left as it was.
            if (options.Target != null)
            {
                var rt = options.Target.GetComponent<RectTransform>();
                var bound = ExRectTransformCanvasGetter.CanvasBound(rt, ExRectTransform.Bound(rt));

                UpdatePos(bound);
            }
            else
            if (options.UseTargetPos)
            {
                // A zero-size rect at the point makes every edge and midpoint equal that point.
                UpdatePos(new Rect(options.TargetPos, new Vector2()));
            }
        }

        void UpdatePos(Rect bound)
        {
            var rt = GetComponent<RectTransform>();
            // The canvas-space bound is converted into the callout's local space before placement.
            var localbound = ExRectTransformCanvasGetter.LocalBound(rt, bound);

            // Top alignments use the target's upper edge and Bottom alignments its lower edge; the
            // column picks xMin, xMax or the midpoint, so xMin 100 and xMax 300 give 200.
            switch (options.Alignment)
            {
                case CalloutAlignments.TopLeft: ExRectTransform.TopLeft(rt, localbound.yMax, localbound.xMin); break;
                case CalloutAlignments.TopRight: ExRectTransform.TopRight(rt, localbound.yMax, localbound.xMax); break;
                case CalloutAlignments.TopCenter: ExRectTransform.TopCenter(rt, localbound.yMax, (localbound.xMin + localbound.xMax) / 2); break;
                case CalloutAlignments.BottomLeft: ExRectTransform.BottomLeft(rt, localbound.yMin, localbound.xMin); break;
                case CalloutAlignments.BottomRight: ExRectTransform.BottomRight(rt, localbound.yMin, localbound.xMax); break;
                case CalloutAlignments.BottomCenter: ExRectTransform.BottomCenter(rt, localbound.yMin, (localbound.xMin + localbound.xMax) / 2); break;
                case CalloutAlignments.MiddleCenter: ExRectTransform.MiddleCenter(rt, (localbound.yMin + localbound.yMax) / 2, (localbound.xMin + localbound.xMax) / 2); break;
            }
        }

        public void Close()
        {
            if (hiding) return;

            // Set before the checks below, so a destroyed or inactive callout also stays marked as
            // hiding until the next Show.
            hiding = true;

            // Unity's == operator reports a destroyed object as null.
            if (gameObject == null) return;
            if (!gameObject.activeInHierarchy) return;

            System.Action callback = () =>
            {
                if (destroyWhenHide)
                    Destroy(gameObject);
                else
                    ExGameObject.Hide(gameObject);
            };

            Transitions.FadeOut(gameObject, 0.25f, null, 0f, callback, false);
        }

        public void Apply()
        {
            var rt = GetComponent<RectTransform>();

            // Top alignments mirror the background vertically with a Y scale of -1; every other
            // alignment keeps 1.
            imgBackground.localScale = new Vector3(1, GetScaleY(), 1);

            if (imgArrow != null)
            {
                // For side alignments the arrow sits 35 units in from the left or right edge;
                // otherwise it is centred.
                imgArrow.HAnchor(GetArrowHAnchor());
                imgArrow.AnchorPosX(GetArrowPosX());
            }

            // A legacy Text label is used first, then TextMeshProUGUI; with neither component, the
            // message is not shown.
            var txt = lblContent.GetComponent<Text>();

            if (txt != null)
            {
                txt.fontSize = options.FontSize;
                txt.text = options.Message;
                txt.alignment = GetTextAlignment();
            }
            else
            {
                var tmp = lblContent.GetComponent<TMPro.TextMeshProUGUI>();

                if (tmp != null)
                {
                    tmp.fontSize = options.FontSize;
                    tmp.text = options.Message;
                    tmp.alignment = GetTMPAlignment();
                }
            }

            // Pivot, anchors and text fitting run inside the Lock variant chosen for the
            // alignment.
            Lock(rt, (RectTransform a) =>
            {
                rt.Pivot(GetHPivot(), GetVPivot());
                rt.Anchors(GetHAnchor(), GetVAnchor());

                fitText.maxWidth = options.MaxWidth;
                fitText.Fit();
            });

            // Placement happens after sizing and before Flip, so Flip measures the final placed
            // bound.
            UpdatePos();

            Flip();
        }

        HAnchors GetArrowHAnchor()
        {
            switch (options.Alignment)
            {
                case CalloutAlignments.TopLeft: case CalloutAlignments.BottomLeft: return HAnchors.Left;
                case CalloutAlignments.TopRight: case CalloutAlignments.BottomRight: return HAnchors.Right;
                default: return HAnchors.Center;
            }
        }

        float GetArrowPosX()
        {
            switch (options.Alignment)
            {
                case CalloutAlignments.TopLeft: case CalloutAlignments.BottomLeft: return 35;
                case CalloutAlignments.TopRight: case CalloutAlignments.BottomRight: return -35;
                default: return 0;
            }
        }

        TextAnchor GetTextAlignment()
        {
            switch (options.Alignment)
            {
                case CalloutAlignments.TopLeft: case CalloutAlignments.BottomLeft: return TextAnchor.MiddleLeft;
                case CalloutAlignments.TopRight: case CalloutAlignments.BottomRight: return TextAnchor.MiddleRight;
                default: return TextAnchor.MiddleCenter;
            }
        }

        TMPro.TextAlignmentOptions GetTMPAlignment()
        {
            switch (options.Alignment)
            {
                case CalloutAlignments.TopLeft: case CalloutAlignments.BottomLeft: return TMPro.TextAlignmentOptions.Left;
                case CalloutAlignments.TopRight: case CalloutAlignments.BottomRight: return TMPro.TextAlignmentOptions.Right;
                default: return TMPro.TextAlignmentOptions.Center;
            }
        }

        /// <summary>
        /// Alignments outside the seven listed never run the callback, so pivot, anchors and
        /// fitting are skipped for them.
        /// </summary>
        void Lock(RectTransform rt, System.Action<RectTransform> callback)
        {
            switch (options.Alignment)
            {
                case CalloutAlignments.TopLeft: rt.LockTopLeft(callback); break;
                case CalloutAlignments.TopRight: rt.LockTopRight(callback); break;
                case CalloutAlignments.BottomLeft: rt.LockBottomLeft(callback); break;
                case CalloutAlignments.BottomRight: rt.LockBottomRight(callback); break;
                case CalloutAlignments.TopCenter: rt.LockTopCenter(callback); break;
                case CalloutAlignments.BottomCenter: rt.LockBottomCenter(callback); break;
                case CalloutAlignments.MiddleCenter: rt.LockMiddleCenter(callback); break;
            }
        }

        HAnchors GetHAnchor()
        {
            switch (options.Alignment)
            {
                case CalloutAlignments.MiddleCenter: return HAnchors.Center;
                case CalloutAlignments.TopLeft: case CalloutAlignments.BottomLeft: return HAnchors.Left;
                case CalloutAlignments.TopRight: case CalloutAlignments.BottomRight: return HAnchors.Right;
                default: return HAnchors.Center;
            }
        }

        /// <summary>
        /// Top alignments anchor to the bottom and Bottom alignments to the top, the reverse of
        /// their names; MiddleCenter and unknown values use Middle.
        /// </summary>
        VAnchors GetVAnchor()
        {
            switch (options.Alignment)
            {
                case CalloutAlignments.MiddleCenter: return VAnchors.Middle;
                case CalloutAlignments.TopLeft: case CalloutAlignments.TopCenter: case CalloutAlignments.TopRight: return VAnchors.Bottom;
                case CalloutAlignments.BottomLeft: case CalloutAlignments.BottomCenter: case CalloutAlignments.BottomRight: return VAnchors.Top;
                default: return VAnchors.Middle;
            }
        }

        float GetScaleY()
        {
            switch (options.Alignment)
            {
                case CalloutAlignments.MiddleCenter: return 1;
                case CalloutAlignments.TopLeft: case CalloutAlignments.TopCenter: case CalloutAlignments.TopRight: return -1;
                default: return 1;
            }
        }

        /// <summary>
        /// The left column pivots at 0, the right at 1 and the centre at 0.5.
        /// </summary>
        float GetHPivot()
        {
            switch (options.Alignment)
            {
                case CalloutAlignments.MiddleCenter: case CalloutAlignments.TopCenter: case CalloutAlignments.BottomCenter: return 0.5f;
                case CalloutAlignments.TopLeft: case CalloutAlignments.BottomLeft: return 0;
                case CalloutAlignments.TopRight: case CalloutAlignments.BottomRight: return 1;
                default: return 0;
            }
        }

        /// <summary>
        /// Top alignments pivot on the callout's lower edge (0) and Bottom alignments on its upper
        /// edge (1), matching GetVAnchor.
        /// </summary>
        float GetVPivot()
        {
            switch (options.Alignment)
            {
                case CalloutAlignments.MiddleCenter: return 0.5f;
                case CalloutAlignments.TopLeft: case CalloutAlignments.TopCenter: case CalloutAlignments.TopRight: return 0;
                case CalloutAlignments.BottomLeft: case CalloutAlignments.BottomCenter: case CalloutAlignments.BottomRight: return 1;
                default: return 0;
            }
        }
    }
}
