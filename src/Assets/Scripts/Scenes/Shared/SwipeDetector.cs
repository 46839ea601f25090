/*
 * Turns a drag or a single-finger touch on this UI object into a Swiped event that carries one of
 * four directions. Two input paths share one set of fields. The EventSystem callbacks reset the
 * fields in OnInitializePotentialDrag, record the start in OnBeginDrag, add up per-frame deltas in
 * OnDrag and fire in OnEndDrag. Update polls the first touch and starts recording only when the
 * topmost raycast hit is this object or a descendant, with no InputField found on the way up. Both
 * paths end in Swipe, which checks each axis before choosing a direction by angle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Common.Extensions;
using Assets.Scripts.Unity;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Assets.Scripts.Scenes.Shared
{
    public class SwipeDetector : MonoBehaviour, IEndDragHandler, IBeginDragHandler, IInitializePotentialDragHandler, IDragHandler
    {
        /// <summary>
        /// Raised through the Raise extension, and only after Swipe's thresholds pass on the axis
        /// that matches the direction.
        /// </summary>
        public event Action<SwipeDirection> Swiped;

        /// <summary>
        /// Shared gate for both input paths: deltas are summed and a swipe fires only while this is
        /// true.
        /// </summary>
        private bool recording;
        private Vector2 startPos = Vector2.zero;
        /// <summary>
        /// Sum and count of per-frame movements, averaged in Swipe; for example, moves of (10,0),
        /// (12,0) and (8,0) give (30,0) over 3, an average of (10,0).
        /// </summary>
        private Vector2 delta = Vector2.zero;
        private int deltaCount = 0;

        /// <summary>
        /// Compared with the absolute average per-frame movement on one axis, in the same units as
        /// the touch or pointer deltas.
        /// </summary>
        public float DELTA_MIN = 0.8f;
        /// <summary>
        /// Compared with the absolute start-to-stop distance on one axis; for example, start x 100
        /// and stop x 180 give 80, which passes the default of 50.
        /// </summary>
        public float DISTANCE_MIN = 50;

        void Awake()
        {
            // With no Graphic, UI raycasts cannot hit this object, so an Image is used and kept
            // invisible: under a Mask the mask graphic is hidden, and otherwise its alpha is set
            // to 0.
            if (!GetComponent<Graphic>())
            {
                Image img = this.AcquireComponent<Image>();
                Mask mask = GetComponent<Mask>();
                if (mask)
                    mask.showMaskGraphic = false;
                else
                    img.color = new Color(1, 1, 1, 0);
            }
            // A ScrollRect with both axes off is used only when neither this object nor any parent
            // has one.
            if (!GetComponent<ScrollRect>() && !GetComponentInParent<ScrollRect>())
            {
                ScrollRect sr = this.AcquireComponent<ScrollRect>();
                sr.horizontal = sr.vertical = false;
            }
        }

        void Update()
        {
            // Only the first touch is polled; other fingers are ignored.
            if (Input.touchCount > 0)
            {
                Touch touch = Input.GetTouch(0);
                if (touch.phase == TouchPhase.Began)
                {
                    PointerEventData pointer = new PointerEventData(EventSystem.current);
                    pointer.position = Input.mousePosition;
                    List<RaycastResult> raycastResults = new List<RaycastResult>();

                    EventSystem.current.RaycastAll(pointer, raycastResults);

                    // Check is there any game object that handles mouse action
                    if (raycastResults.Count > 0)
                    {
                        // The result with the highest depth is taken as the topmost hit.
                        RaycastResult max = raycastResults.OrderByDescending(h => h.depth).FirstOrDefault();
                        if (max.isValid)
                        {
                            GameObject hitGO = max.gameObject;
                            // Walks up the parents from the hit; an InputField found first stops
                            // the walk without recording, so touches that begin on text fields
                            // never swipe.
                            while (hitGO && !recording)
                            {
                                if (hitGO.GetComponent<InputField>())
                                    break;
                                else if (hitGO == gameObject)
                                    recording = true;
                                else if (hitGO.transform.parent)
                                    hitGO = hitGO.transform.parent.gameObject;
                                else
                                    break;
                            }
                        }
                    }
                    // The start point is stored only when this object was reached.
                    if (recording)
                        startPos = touch.position;
                }
                else if (touch.phase == TouchPhase.Moved)
                {
                    if (recording)
                    {
                        delta += Input.touches[0].deltaPosition;
                        deltaCount++;
                    }
                }
                else if (touch.phase == TouchPhase.Ended)
                {
                    // The fields are reset whether or not a swipe fired, so the next touch starts
                    // from zero.
                    if (recording)
                        Swipe(delta / deltaCount, startPos, touch.position);
                    startPos = Vector2.zero;
                    delta = Vector2.zero;
                    deltaCount = 0;
                    recording = false;
                }
            }
        }

        public void OnInitializePotentialDrag(PointerEventData eventData)
        {
            // Clears any state left by the touch path before a new EventSystem drag begins.
            recording = false;
            delta = Vector2.zero;
            deltaCount = 0;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            startPos = eventData.position;
            recording = true;
        }

        public void OnDrag(PointerEventData eventData)
        {
            delta += eventData.delta;
            deltaCount++;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            // Fires only when this object itself is the drag target, not a child that handles its
            // own drag.
            if (recording && eventData.pointerDrag && eventData.pointerDrag == gameObject)
            {
                Swipe(delta / deltaCount, startPos, eventData.position);
                recording = false;
            }
            startPos = Vector2.zero;
            delta = Vector2.zero;
            deltaCount = 0;
        }

        private void Swipe(Vector2 delta, Vector2 start, Vector2 stop)
        {
            // The two axes are tested separately; either one passing lets Swipe go on to the angle
            // check.
            bool swiped_h = IsSwiped(delta.x, start.x, stop.x);
            bool swiped_v = IsSwiped(delta.y, start.y, stop.y);

            if (swiped_h || swiped_v)
            {
                // This object is made the EventSystem's selected object before any direction is
                // raised.
                EventSystem.current.SetSelectedGameObject(gameObject);
                Vector2 origin = new Vector2(1, 0);
                // Vector2.Angle gives 0 to 180; a negative cross-product z means the path points
                // below the x-axis, so the angle is mirrored to 180 to 360. For example,
                // stop-start (0,-100) gives angle 90 and z -100, so 270, which is Down.
                float angle = Vector2.Angle(origin, stop - start);
                if (Vector3.Cross(origin, stop - start).z < 0)
                    angle = 360 - angle;

                // Each sector is 90 degrees wide and centred on an axis, and it fires only if that
                // axis passed IsSwiped. A mostly vertical path that passed only the horizontal
                // test raises nothing.
                if (angle >= 45 && angle < 135)
                {
                    if (swiped_v)
                        Swiped.Raise(SwipeDirection.Up);
                }
                else if (angle >= 135 && angle < 225)
                {
                    if (swiped_h)
                        Swiped.Raise(SwipeDirection.Left);
                }
                else if (angle >= 225 && angle < 315)
                {
                    if (swiped_v)
                        Swiped.Raise(SwipeDirection.Down);
                }
                else
                {
                    if (swiped_h)
                        Swiped.Raise(SwipeDirection.Right);
                }
            }
        }

        private bool IsSwiped(float delta, float from, float to)
        {
            // Both the average per-frame movement and the total distance must strictly exceed
            // their minimums.
            return Math.Abs(delta) > DELTA_MIN && Math.Abs(to - from) > DISTANCE_MIN;
        }
    }
}
