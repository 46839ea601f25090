using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Unity
{
    /// <summary>
    /// Extension methods for reading and setting RectTransform positions, sizes and anchors in Unity.
    /// </summary>
    public static class ExRectTransform
    {
        /// <summary>
        /// Copies only anchors, pivot, size and anchored position; parent, rotation and scale stay
        /// as they were. The result only lands in the same place when both parents have the same
        /// size, because these values are relative to the parent.
        /// </summary>
        public static void Clone(this RectTransform target, RectTransform source)
        {
            target.anchorMax = source.anchorMax;
            target.anchorMin = source.anchorMin;
            target.pivot = source.pivot;
            target.sizeDelta = source.sizeDelta;
            target.anchoredPosition = source.anchoredPosition;
        }
        /// <summary>
        /// Logs the bound, its canvas form from CanvasBound, and that form converted back with
        /// LocalBound. The first and last lines should match, so a difference shows the two
        /// conversions disagree.
        /// </summary>
        public static void Inspect(this RectTransform r)
        {
            var t = new List<string>();
            var local = r.Bound();
            var canvas = r.CanvasBound(local);
            var after = r.LocalBound(canvas);
            t.Add(string.Format("Local before: {0}", local));
            t.Add(string.Format("Canvas: {0}", canvas));
            t.Add(string.Format("Local after: {0}", after));
            Globals.Debug.Log(string.Join("\r\n", t.ToArray()));
        }

        /// <summary>
        /// Changes the parent of the RectTransform.
        /// </summary>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        /// <param name='parent'>
        /// Parent.
        /// </param>
        public static void ChangeParent(this RectTransform r, RectTransform parent)
        {
            // Transform.SetParent with one argument keeps the world position, so Unity rewrites
            // the local layout values against the new parent. A null parent throws at
            // parent.transform.
            r.SetParent(parent.transform);
        }

        /// <summary>
        /// Gets the size of the RectTransform.
        /// </summary>
        /// <returns>
        /// The size.
        /// </returns>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        public static UnityEngine.Vector2 Size(this RectTransform r)
        {
            return new Vector2(r.Width(), r.Height());
        }

        /// <summary>
        /// Gets the RectTransform dimentions
        /// </summary>
        /// <returns>
        /// The bounding rectangle.
        /// </returns>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        public static UnityEngine.Rect Bound(this RectTransform r)
        {
            // Coordinates are measured from the parent's top-left corner with y growing downward,
            // so y is Top(), not Unity's bottom-up yMin. Example: a 100x50 rect whose top edge
            // sits 20 below the parent top gives y = 20.
            return new UnityEngine.Rect(r.Left(), r.Top(), r.Width(), r.Height());
        }

        /// <summary>
        /// Sets the RectTransform dimentions
        /// </summary>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        /// <param name='bound'>
        /// The bounding rectangle.
        /// </param>
        public static void Bound(this RectTransform r, UnityEngine.Rect bound)
        {
            // Global position should not be affected when setting width and height
            r.LeftWidth(bound.xMin, bound.width);
            r.TopHeight(bound.yMin, bound.height);
        }

        /// <summary>
        /// Gets the RectTransform horizontal offset from left
        /// </summary>
        /// <returns>
        /// The left.
        /// </returns>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        public static float Left(this RectTransform r)
        {
            // Left is the distance from the parent's left edge to this rect's left edge. Under
            // stretch it is the left anchor's share of ParentWidth() plus offsetMin.x. For
            // example, anchorMin.x 0.1, parent 500 and offsetMin.x 10 give 60.
            HAnchors horizontal = r.HAnchor();
            if(horizontal == HAnchors.Stretch) 
                return r.anchorMin.x * r.ParentWidth() + r.offsetMin.x;

            // Every non-stretch case, Custom included, goes through the pivot. Example: anchor 0,
            // anchoredPosition.x 50, pivot.x 0.5 and width 100 give a pivot at 50 and a left of 0.
            return r.PivotPosX() - (r.PivotX() * r.Width());
        }

        /// <summary>
        /// Sets the RectTransform horizontal offset from left
        /// </summary>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        public static void Left(this RectTransform r, float left)
        {
            // Under stretch only offsetMin.x changes, so the right edge stays where it is and the
            // width absorbs the difference. Otherwise the whole rect moves and keeps its width.
            HAnchors horizontal = r.HAnchor();
            if(horizontal == HAnchors.Stretch) 
                r.OffsetMinX(left - (r.AnchorMinX() * r.ParentWidth()));
            else 
                r.PivotPosX(left + (r.PivotX() * r.Width()));
        }

        /// <summary>
        /// Gets the RectTransform vertical offset from top
        /// </summary>
        /// <returns>
        /// The top.
        /// </returns>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        public static float Top(this RectTransform r)
        {
            // Top is the distance down from the parent's top edge to this rect's top edge.
            // offsetMax.y is positive upward, hence the subtraction.
            VAnchors vertical = r.VAnchor();
            if(vertical == VAnchors.Stretch) 
                return (1f - r.AnchorMaxY()) * r.ParentHeight() - r.OffsetMaxY();
            
            // PivotPosY() is measured up from the parent bottom, so the top edge sits (1 -
            // pivot.y) * height above it and the sum is flipped against ParentHeight(). Example:
            // parent 400, pivot at 330, pivot.y 0.5 and height 100 give 400 - 380 = 20.
            return r.ParentHeight() - (r.PivotPosY() + ((1f - r.PivotY()) * r.Height()));
        }

        /// <summary>
        /// Sets the RectTransform vertical offset from top
        /// </summary>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        public static void Top(this RectTransform r, float top)
        {
            // Under stretch only offsetMax.y changes, so the lower edge stays and the height
            // absorbs the difference. Otherwise the rect moves and keeps its height.
            VAnchors vertical = r.VAnchor();
            if(vertical == VAnchors.Stretch) 
                r.OffsetMaxY((1f - r.AnchorMaxY()) * r.ParentHeight() - top);
            else 
                r.PivotPosY(r.ParentHeight() - ((1f - r.PivotY()) * r.Height()) - top);
        }

        /// <summary>
        /// Gets the RectTransform right edge position
        /// </summary>
        /// <returns>
        /// The right.
        /// </returns>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        public static float Right(this RectTransform r)
        {
            // Right is still measured from the parent's left edge, not from its right edge;
            // FromRight takes a gap from the right instead.
            return r.Left() + r.Width();
        }

        /// <summary>
        /// Sets the RectTransform right edge position
        /// </summary>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        public static void Right(this RectTransform r, float right)
        {
            r.Left(right - r.Width());
        }

        /// <summary>
        /// Gets the RectTransform bottom edge position
        /// </summary>
        /// <returns>
        /// The bottom.
        /// </returns>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        public static float Bottom(this RectTransform r)
        {
            // Bottom grows downward from the parent top, so it is the lower edge's distance from
            // the top, not from the parent bottom.
            return r.Top() + r.Height();
        }

        /// <summary>
        /// Sets the RectTransform bottom edge position
        /// </summary>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        public static void Bottom(this RectTransform r, float bottom)
        {
            r.Top(bottom - r.Height());
        }

        /// <summary>
        /// Sets the RectTransform vertical top anchored position relative to the parent bottom.
        /// </summary>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        public static void FromBottom(this RectTransform r, float bottom)
        {
            // Converts a gap above the parent bottom into a top offset. Example: parent 400,
            // height 100 and bottom 30 give a top of 270.
            r.Top(r.ParentHeight() - bottom - r.Height());
        }

        /// <summary>
        /// Sets the RectTransform horizontal left anchored position relative to the parent right.
        /// </summary>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        public static void FromRight(this RectTransform r, float right)
        {
            // Example: parent 500, width 100 and right 20 give a left of 380.
            r.Left(r.ParentWidth() - right - r.Width());
        }

        /// <summary>
        /// Gets the RectTransform horizontal center position
        /// </summary>
        /// <returns>
        /// The center.
        /// </returns>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        public static float Center(this RectTransform r)
        {
            // Center is the horizontal midpoint; Middle is the vertical one.
            return r.Left() + (r.Width() / 2);
        }

        /// <summary>
        /// Sets the RectTransform horizontal center position
        /// </summary>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        public static void Center(this RectTransform r, float center)
        {
            r.Left(center - (r.Width() / 2));
        }

        /// <summary>
        /// Gets the RectTransform vertical middle position
        /// </summary>
        /// <returns>
        /// The middle.
        /// </returns>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        public static float Middle(this RectTransform r)
        {
            return r.Top() + (r.Height() / 2);
        }

        /// <summary>
        /// Sets the RectTransform vertical middle position
        /// </summary>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        public static void Middle(this RectTransform r, float middle)
        {
            r.Top(middle - (r.Height() / 2));
        }

        /// <summary>
        /// Sets both horizontal offset from left and width.
        /// </summary>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        /// <param name='left'>
        /// Left.
        /// </param>
        /// <param name='width'>
        /// Width.
        /// </param>
        public static void LeftWidth(this RectTransform r, float left, float width)
        {
            float width_parent = r.ParentWidth();
            HAnchors horizontal = r.HAnchor();
            if(horizontal == HAnchors.Stretch)
            {
                // offsetMin.x must be written first because the next line reads it back. Example:
                // parent 500, anchors 0 to 1, left 20 and width 300 give offsetMin.x 20 and
                // offsetMax.x -(500 - 20 - 300) = -180.
                r.OffsetMinX(left - r.AnchorMinX() * width_parent);
                r.OffsetMaxX(-((r.AnchorMaxX() - r.AnchorMinX()) * width_parent - r.OffsetMinX() - width));
            }
            else 
            {
                // With equal min and max anchors sizeDelta.x is the width itself, so it is set
                // directly. The pivot is then placed from the requested width.
                r.sizeDelta = r.sizeDelta.UpdateX(width);
                r.PivotPosX(left + (r.PivotX() * width));
            }
        }

        /// <summary>
        /// Sets both offset from top and height.
        /// </summary>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        /// <param name='top'>
        /// Top.
        /// </param>
        /// <param name='height'>
        /// Height.
        /// </param>
        public static void TopHeight(this RectTransform r, float top, float height)
        {
            // ParentHeight() is read once and shared by both offsets.
            float height_parent = r.ParentHeight();
            VAnchors vertical = r.VAnchor();
            if(vertical == VAnchors.Stretch)
            {
                // Example: parent 400, anchors 0 to 1, top 20 and height 100 give offsetMax.y -20
                // and offsetMin.y 280, which puts the lower edge 280 above the parent bottom.
                r.OffsetMaxY((1f - r.AnchorMaxY()) * height_parent - top);
                r.OffsetMinY((1f - r.AnchorMinY()) * height_parent - top - height);
            }
            else 
            {
                // sizeDelta.y is the height when both vertical anchors are equal. The pivot is
                // then placed bottom-up from the requested height.
                r.sizeDelta = r.sizeDelta.UpdateY(height);
                r.PivotPosY(height_parent - ((1f - r.PivotY()) * height) - top);
            }
        }

        /// <summary>
        /// Gets the RectTransform horizontal from left offset and vertical from top offset
        /// </summary>
        /// <returns>
        /// The top left.
        /// </returns>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        public static Vector2 TopLeft(this RectTransform r)
        {
            return new Vector2(r.Left(), r.Top());
        }

        /// <summary>
        /// Gets the RectTransform vertical from top offset and horizontal right position
        /// </summary>
        /// <returns>
        /// The top right.
        /// </returns>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        public static Vector2 TopRight(this RectTransform r)
        {
            return new Vector2(r.Right(), r.Top());
        }

        /// <summary>
        /// Gets the RectTransform vertical from top offset and horizontal center position
        /// </summary>
        /// <returns>
        /// The top center.
        /// </returns>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        public static Vector2 TopCenter(this RectTransform r)
        {
            return new Vector2(r.Center(), r.Top());
        }

        /// <summary>
        /// Gets the RectTransform vertical bottom position and horizontal from left offset
        /// </summary>
        /// <returns>
        /// The bottom left.
        /// </returns>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        public static Vector2 BottomLeft(this RectTransform r)
        {
            return new Vector2(r.Left(), r.Bottom());
        }

        /// <summary>
        /// Gets the RectTransform vertical bottom position and horizontal right position
        /// </summary>
        /// <returns>
        /// The bottom right.
        /// </returns>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        public static Vector2 BottomRight(this RectTransform r)
        {
            return new Vector2(r.Right(), r.Bottom());
        }

        /// <summary>
        /// Gets the RectTransform vertical bottom position and horizontal center position
        /// </summary>
        /// <returns>
        /// The bottom center.
        /// </returns>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        public static Vector2 BottomCenter(this RectTransform r)
        {
            return new Vector2(r.Center(), r.Bottom());
        }

        /// <summary>
        /// Gets the RectTransform vertical middle position and horizontal from left offset
        /// </summary>
        /// <returns>
        /// The middle left.
        /// </returns>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        public static Vector2 MiddleLeft(this RectTransform r)
        {
            return new Vector2(r.Left(), r.Middle());
        }

        /// <summary>
        /// Gets the RectTransform vertical middle position and horizontal right position
        /// </summary>
        /// <returns>
        /// The middle right.
        /// </returns>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        public static Vector2 MiddleRight(this RectTransform r)
        {
            return new Vector2(r.Right(), r.Middle());
        }

        /// <summary>
        /// Gets the RectTransform vertical middle position and horizontal center position
        /// </summary>
        /// <returns>
        /// The middle center.
        /// </returns>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        public static Vector2 MiddleCenter(this RectTransform r)
        {
            return new Vector2(r.Center(), r.Middle());
        }

        /// <summary>
        /// Gets the RectTransform's pivot position in canvas.
        /// </summary>
        /// <returns>
        /// The position.
        /// </returns>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        public static Vector2 PivotPos(this RectTransform r)
        {
            // The y here is top-down like Top(), unlike PivotPosY(), which is measured up from the
            // parent bottom.
            return new Vector2(r.Left() + (r.pivot.x * r.Width()),
                r.Top() + ((1f - r.pivot.y) * r.Height()));
        }

        /// <summary>
        /// Sets the RectTransform vertical from top offset and horizontal from left offset
        /// </summary>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        /// <param name='p'>
        /// P.
        /// </param>
        public static void TopLeft(this RectTransform r, Vector2 p)
        {
            // The float overload takes top before left, so the vector's y goes first. The other
            // Vector2 setters below follow the same order.
            r.TopLeft(p.y, p.x);
        }

        /// <summary>
        /// Sets the RectTransform vertical from top offset and horizontal from left offset
        /// </summary>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        /// <param name='top'>
        /// Top.
        /// </param>
        /// <param name='left'>
        /// Left.
        /// </param>
        public static void TopLeft(this RectTransform r, float top, float left)
        {
            r.Top(top);
            r.Left(left);
        }

        /// <summary>
        /// Sets the RectTransform vertical from top offset and horizontal right position
        /// </summary>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        /// <param name='p'>
        /// P.
        /// </param>
        public static void TopRight(this RectTransform r, Vector2 p)
        {
            r.TopRight(p.y, p.x);
        }

        /// <summary>
        /// Sets the RectTransform vertical from top offset and horizontal right position
        /// </summary>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        /// <param name='top'>
        /// Top.
        /// </param>
        /// <param name='right'>
        /// Right.
        /// </param>
        public static void TopRight(this RectTransform r, float top, float right)
        {
            r.Top(top);
            r.Right(right);
        }

        /// <summary>
        /// Sets the RectTransform vertical from top offset and horizontal center position
        /// </summary>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        /// <param name='top'>
        /// Top.
        /// </param>
        /// <param name='center'>
        /// Center.
        /// </param>
        public static void TopCenter(this RectTransform r, float top, float center)
        {
            r.Top(top);
            r.Center(center);
        }

        /// <summary>
        /// Sets the RectTransform vertical from top offset and horizontal center position
        /// </summary>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        /// <param name='p'>
        /// P.
        /// </param>
        public static void TopCenter(this RectTransform r, Vector2 p)
        {
            r.TopCenter(p.y, p.x);
        }

        /// <summary>
        /// Sets the RectTransform vertical bottom position and horizontal from left offset
        /// </summary>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        /// <param name='p'>
        /// P.
        /// </param>
        public static void BottomLeft(this RectTransform r, Vector2 p)
        {
            r.BottomLeft(p.y, p.x);
        }

        /// <summary>
        /// Sets the RectTransform vertical bottom position and horizontal from left offset
        /// </summary>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        /// <param name='bottom'>
        /// Bottom.
        /// </param>
        /// <param name='left'>
        /// Left.
        /// </param>
        public static void BottomLeft(this RectTransform r, float bottom, float left)
        {
            r.Bottom(bottom);
            r.Left(left);
        }

        /// <summary>
        /// Sets the RectTransform vertical bottom position and horizontal right position
        /// </summary>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        /// <param name='p'>
        /// P.
        /// </param>
        public static void BottomRight(this RectTransform r, Vector2 p)
        {
            r.BottomRight(p.y, p.x);
        }

        /// <summary>
        /// Sets the RectTransform vertical bottom position and horizontal right position
        /// </summary>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        /// <param name='bottom'>
        /// Bottom.
        /// </param>
        /// <param name='right'>
        /// Right.
        /// </param>
        public static void BottomRight(this RectTransform r, float bottom, float right)
        {
            r.Bottom(bottom);
            r.Right(right);
        }

        /// <summary>
        /// Sets the RectTransform vertical bottom position and horizontal center position
        /// </summary>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        /// <param name='bottom'>
        /// Bottom.
        /// </param>
        /// <param name='center'>
        /// Center.
        /// </param>
        public static void BottomCenter(this RectTransform r, float bottom, float center)
        {
            r.Bottom(bottom);
            r.Center(center);
        }

        /// <summary>
        /// Sets the RectTransform vertical bottom position and horizontal center position
        /// </summary>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        /// <param name='p'>
        /// P.
        /// </param>
        public static void BottomCenter(this RectTransform r, Vector2 p)
        {
            r.BottomCenter(p.y, p.x);
        }

        /// <summary>
        /// Sets the RectTransform vertical middle position and horizontal from left offset
        /// </summary>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        /// <param name='middle'>
        /// Middle.
        /// </param>
        /// <param name='left'>
        /// Left.
        /// </param>
        public static void MiddleLeft(this RectTransform r, float middle, float left)
        {
            r.Middle(middle);
            r.Left(left);
        }

        /// <summary>
        /// Sets the RectTransform vertical middle position and horizontal from left offset
        /// </summary>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        /// <param name='p'>
        /// P.
        /// </param>
        public static void MiddleLeft(this RectTransform r, Vector2 p)
        {
            r.MiddleLeft(p.y, p.x);
        }

        /// <summary>
        /// Sets the RectTransform vertical middle position and horizontal right position
        /// </summary>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        /// <param name='middle'>
        /// Middle.
        /// </param>
        /// <param name='right'>
        /// Right.
        /// </param>
        public static void MiddleRight(this RectTransform r, float middle, float right)
        {
            r.Middle(middle);
            r.Right(right);
        }

        /// <summary>
        /// Sets the RectTransform vertical middle position and horizontal right position
        /// </summary>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        /// <param name='p'>
        /// P.
        /// </param>
        public static void MiddleRight(this RectTransform r, Vector2 p)
        {
            r.MiddleRight(p.y, p.x);
        }

        /// <summary>
        /// Sets the RectTransform vertical middle position and horizontal center position
        /// </summary>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        /// <param name='middle'>
        /// Middle.
        /// </param>
        /// <param name='center'>
        /// Center.
        /// </param>
        public static void MiddleCenter(this RectTransform r, float middle, float center)
        {
            r.Middle(middle);
            r.Center(center);
        }

        /// <summary>
        /// Sets the RectTransform vertical middle position and horizontal center position
        /// </summary>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        /// <param name='p'>
        /// P.
        /// </param>
        public static void MiddleCenter(this RectTransform r, Vector2 p)
        {
            r.MiddleCenter(p.y, p.x);
        }

        /// <summary>
        /// Sets the RectTransform pivot position in canvas.
        /// </summary>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        /// <param name='y'>
        /// Vertical pivot position.
        /// </param>
        /// <param name='x'>
        /// Horizontal pivot position.
        /// </param>
        public static void PivotPos(this RectTransform r, float y, float x)
        {
            // y comes before x, and y is top-down to match the PivotPos getter. The offsets use
            // the current width, height and pivot.
            r.Left(x - (r.pivot.x * r.Width()));
            r.Top(y - ((1f - r.pivot.y) * r.Height()));
        }

        /// <summary>
        /// Sets the RectTransform pivot position in canvas.
        /// </summary>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        /// <param name='p'>
        /// Pivot position.
        /// </param>
        public static void PivotPos(this RectTransform r, Vector2 p)
        {
            r.PivotPos(p.y, p.x);
        }

        /// <summary>
        /// Gets the RectTransform width.
        /// </summary>
        /// <returns>
        /// The width.
        /// </returns>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        public static float Width(this RectTransform r)
        {
            // rect.width is the laid-out size. Under stretch it depends on the parent size and
            // differs from sizeDelta.x.
            return r.rect.width;
        }

        /// <summary>
        /// Sets the RectTransform width.
        /// </summary>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        /// <param name='width'>
        /// Width.
        /// </param>
        public static void Width(this RectTransform r, float width)
        {
            HAnchors horizontal = r.HAnchor();
            if(horizontal == HAnchors.Stretch)
            {
                // Under stretch only the right edge moves, by the difference; for example, going
                // from width 300 to 350 adds 50 to offsetMax.x. Otherwise sizeDelta grows around
                // the pivot, so with pivot.x 0.5 the left edge also shifts by half the change.
                float delta = width - r.Width();
                r.offsetMax = r.offsetMax.AddX(delta);
            }
            else 
                r.sizeDelta = r.sizeDelta.UpdateX(width);
        }

        /// <summary>
        /// Gets the RectTransform height.
        /// </summary>
        /// <returns>
        /// The height.
        /// </returns>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        public static float Height(this RectTransform r)
        {
            return r.rect.height;
        }

        /// <summary>
        /// Sets the RectTransform height.
        /// </summary>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        /// <param name='height'>
        /// Height.
        /// </param>
        public static void Height(this RectTransform r, float height)
        {
            // Under stretch only the top edge moves, so Top() changes while the lower edge stays.
            // Otherwise the rect grows around its pivot.
            VAnchors vertical = r.VAnchor();
            if(vertical == VAnchors.Stretch)
                r.offsetMax = r.offsetMax.AddY(height - r.Height());
            else 
                r.sizeDelta = r.sizeDelta.UpdateY(height);
        }

        /// <summary>
        /// Sets the RectTransform anchors.
        /// </summary>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        /// <param name='hanchor'>
        /// Hanchor.
        /// </param>
        /// <param name='vanchor'>
        /// Vanchor.
        /// </param>
        public static void Anchors(this RectTransform r, HAnchors hanchor, VAnchors vanchor)
        {
            // Only the anchors change. anchoredPosition and sizeDelta keep their values, so the
            // rect can jump or resize on screen. Wrap the call in LockX, LockY or LockXY to keep
            // its bound.
            r.HAnchor(hanchor);
            r.VAnchor(vanchor);
        }

        public static void Anchors(this RectTransform r, Vector2 min, Vector2 max)
        {
            r.HAnchor(min.x, max.x);
            r.VAnchor(min.y, max.y);
        }

        /// <summary>
        /// Gets the RectTransform horizontal anchor.
        /// </summary>
        /// <returns>
        /// The anchor.
        /// </returns>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        public static HAnchors HAnchor(this RectTransform r)
        {
            // Floats are compared exactly, so anchors such as 0.4999 produced by arithmetic count
            // as Custom, not Center.
            if(r.anchorMin.x == 0f && r.anchorMax.x == 0f)
                return HAnchors.Left;

            if(r.anchorMin.x == 0.5f && r.anchorMax.x == 0.5f)
                return HAnchors.Center;

            if(r.anchorMin.x == 1f && r.anchorMax.x == 1f)
                return HAnchors.Right;

            // Custom is any other single-point anchor. Callers that only test for Stretch treat it
            // the same as Left, Center or Right.
            if(r.anchorMin.x == r.anchorMax.x)
                return HAnchors.Custom;
            
            // Any unequal pair is Stretch, including min greater than max.
            return HAnchors.Stretch;
        }

        /// <summary>
        /// Sets the RectTransform horizontal anchor.
        /// </summary>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        /// <param name='anchor'>
        /// Anchor.
        /// </param>
        public static void HAnchor(this RectTransform r, HAnchors anchor)
        {
            // Custom has no case, so passing it leaves the anchors unchanged.
            switch(anchor)
            {
                case HAnchors.Left: r.HAnchor(0f, 0f); break;
                case HAnchors.Center: r.HAnchor(0.5f, 0.5f); break;
                case HAnchors.Right: r.HAnchor(1f, 1f); break;
                case HAnchors.Stretch: r.HAnchor(0f, 1f); break;
            }
        }

        /// <summary>
        /// Sets both the RectTransform horizontal minimum and maximum anchors to the same value.
        /// </summary>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        /// <param name='minX'>
        /// Minimum x.
        /// </param>
        public static void HAnchor(this RectTransform r, float minX)
        {
            r.HAnchor(minX, minX);
        }

        /// <summary>
        /// Sets the RectTransform horizontal left anchor and right anchor. The RectTransform stretches from
        /// left anchor to right anchor.
        /// If the left and the right anchor are te same then the rectTransform's sixe will be the same
        /// </summary>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        /// <param name='minX'>
        /// Minimum x.
        /// </param>
        /// <param name='maxX'>
        /// Max x.
        /// </param>
        public static void HAnchor(this RectTransform r, float minX, float maxX)
        {
            // Min is written before max. anchoredPosition and sizeDelta are not recomputed, so the
            // visible rect may move.
            r.AnchorMinX(minX);
            r.AnchorMaxX(maxX);
        }

        /// <summary>
        /// Gets the RectTransform vertical anchor.
        /// </summary>
        /// <returns>
        /// The anchor.
        /// </returns>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        public static VAnchors VAnchor(this RectTransform r)
        {
            // A null RectTransform reports Top instead of throwing.
            if (r == null)
            {
                return VAnchors.Top;
            }

            if (r.anchorMin.y == 0f && r.anchorMax.y == 0f)
                return VAnchors.Bottom;

            if (r.anchorMin.y == 0.5f && r.anchorMax.y == 0.5f)
                return VAnchors.Middle;

            if (r.anchorMin.y == 1f && r.anchorMax.y == 1f)
                return VAnchors.Top;

            if (r.anchorMin.y == r.anchorMax.y)
                return VAnchors.Custom;

            return VAnchors.Stretch;
        }

        /// <summary>
        /// Sets the RectTransform vertical anchor.
        /// </summary>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        /// <param name='anchor'>
        /// Anchor.
        /// </param>
        public static void VAnchor(this RectTransform r, VAnchors anchor)
        {
            // As with HAnchor, Custom has no case and leaves the anchors unchanged.
            switch(anchor)
            {
                case VAnchors.Top: r.VAnchor(1f, 1f); break;
                case VAnchors.Middle: r.VAnchor(0.5f, 0.5f); break;
                case VAnchors.Bottom: r.VAnchor(0f, 0f); break;
                case VAnchors.Stretch: r.VAnchor(0f, 1f); break;
            }
        }

        /// <summary>
        /// Sets both the RectTransform vertical minimum and maximum anchors to the same value.
        /// </summary>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        /// <param name='minY'>
        /// Minimum y.
        /// </param>
        public static void VAnchor(this RectTransform r, float minY)
        {
            r.VAnchor(minY, minY);
        }

        /// <summary>
        /// Sets the RectTransform vertical bottom anchor and vertical top anchor. The 
        /// RectTransform stretches between both anchors.
        /// If the top and the bottom anchor are te same then the rectTransform's sixe will be the same
        /// </summary>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        /// <param name='minY'>
        /// Minimum y.
        /// </param>
        /// <param name='maxY'>
        /// Max y.
        /// </param>
        public static void VAnchor(this RectTransform r, float minY, float maxY)
        {
            r.AnchorMinY(minY);
            r.AnchorMaxY(maxY);
        }

        /// <summary>
        /// Gets the RectTransform minimum anchor x.
        /// </summary>
        /// <returns>
        /// Minimum anchor x.
        /// </returns>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        public static float AnchorMinX(this RectTransform r)
        {
            return r.anchorMin.x;
        }

        /// <summary>
        /// Sets the RectTransform minimum anchor x.
        /// </summary>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        /// <param name='x'>
        /// Anchor minimum x.
        /// </param>
        public static void AnchorMinX(this RectTransform r, float x)
        {
            r.anchorMin = r.anchorMin.UpdateX(x);
        }

        /// <summary>
        /// Gets the RectTransform minimum anchor y.
        /// </summary>
        /// <returns>
        /// The minimum anchor y.
        /// </returns>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        public static float AnchorMinY(this RectTransform r)
        {
            return r.anchorMin.y;
        }

        /// <summary>
        /// Sets the RectTransform minimum anchor y.
        /// </summary>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        public static void AnchorMinY(this RectTransform r, float y)
        {
            r.anchorMin = r.anchorMin.UpdateY(y);
        }

        /// <summary>
        /// Gets the RectTransform maximum anchor x.
        /// </summary>
        /// <returns>
        /// Maximum anchor x.
        /// </returns>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        public static float AnchorMaxX(this RectTransform r)
        {
            return r.anchorMax.x;
        }

        /// <summary>
        /// Sets the RectTransform maximum anchor x.
        /// </summary>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        /// <param name='x'>
        /// Anchor maximum x.
        /// </param>
        public static void AnchorMaxX(this RectTransform r, float x)
        {
            r.anchorMax = r.anchorMax.UpdateX(x);
        }

        /// <summary>
        /// Gets the RectTransform maximum anchor y.
        /// </summary>
        /// <returns>
        /// The maximum anchor y.
        /// </returns>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        public static float AnchorMaxY(this RectTransform r)
        {
            return r.anchorMax.y;
        }

        /// <summary>
        /// Sets the RectTransform maximum anchor y.
        /// </summary>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        public static void AnchorMaxY(this RectTransform r, float y)
        {
            r.anchorMax = r.anchorMax.UpdateY(y);
        }

        /// <summary>
        /// Gets the position of the anchors in the canvas.
        /// </summary>
        /// <returns>
        /// The position.
        /// </returns>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        public static Vector2 AnchorPos(this RectTransform r)
        {
            // This is Unity's anchoredPosition, the pivot's offset from the anchor reference
            // point, not a distance from the parent's corner. PivotPosX and PivotPosY add the
            // anchor's share of the parent size to it.
            return r.anchoredPosition;
        }

        /// <summary>
        /// Gets the x position of the anchors in the canvas.
        /// </summary>
        /// <returns>
        /// The position x.
        /// </returns>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        public static float AnchorPosX(this RectTransform r)
        {
            return r.anchoredPosition.x;
        }

        /// <summary>
        /// Gets the y position of the anchors in the canvas.
        /// </summary>
        /// <returns>
        /// The position y.
        /// </returns>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        public static float AnchorPosY(this RectTransform r)
        {
            return r.anchoredPosition.y;
        }

        /// <summary>
        /// Gets the position of the lower-left anchor in the canvas.
        /// </summary>
        /// <returns>
        /// The position.
        /// </returns>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        public static Vector2 AnchorMinPos(this RectTransform r)
        {
            // Measured from the parent's bottom-left corner with y upward, unlike Top().
            return new Vector2(r.anchorMin.x * r.ParentWidth(), r.anchorMin.y * r.ParentHeight());
        }

        /// <summary>
        /// Gets the position of the upper-right anchor in the canvas.
        /// </summary>
        /// <returns>
        /// The position.
        /// </returns>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        public static Vector2 AnchorMaxPos(this RectTransform r)
        {
            return new Vector2(r.AnchorMaxX() * r.ParentWidth(), r.AnchorMaxY() * r.ParentHeight());
        }

        /// <summary>
        /// Sets the position of the anchors in the canvas.
        /// </summary>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        /// <param name='pos'>
        /// Position.
        /// </param>
        public static void AnchorPos(this RectTransform r, Vector2 pos)
        {
            r.anchoredPosition = pos;
        }

        /// <summary>
        /// Sets the position of the anchors in the canvas.
        /// </summary>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        /// <param name='x'>
        /// Horizontal position in canvas.
        /// </param>
        /// <param name='y'>
        /// Vertical position in canvas.
        /// </param>
        public static void AnchorPos(this RectTransform r, float x, float y)
        {
            r.anchoredPosition = new Vector2(x, y);
        }

        /// <summary>
        /// Sets the x position of the anchors in the canvas.
        /// </summary>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        /// <param name='x'>
        /// Horizontal position in canvas.
        /// </param>
        public static void AnchorPosX(this RectTransform r, float x)
        {
            r.anchoredPosition = r.anchoredPosition.UpdateX(x);
        }

        /// <summary>
        /// Sets the y position of the anchors in the canvas.
        /// </summary>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        /// <param name='y'>
        /// Vertical position in canvas.
        /// </param>
        public static void AnchorPosY(this RectTransform r, float y)
        {
            r.anchoredPosition = r.anchoredPosition.UpdateY(y);
        }

        /// <summary>
        /// Gets the pivot.
        /// </summary>
        /// <returns>
        /// The pivot.
        /// </returns>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        public static Vector2 Pivot(this RectTransform r)
        {
            return r.pivot;
        }

        /// <summary>
        /// Sets the pivot.
        /// </summary>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        /// <param name='pivot'>
        /// Pivot.
        /// </param>
        public static void Pivot(this RectTransform r, Vector2 pivot)
        {
            r.Pivot(pivot.x, pivot.y);
        }

        /// <summary>
        /// Sets the pivot.
        /// </summary>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        /// <param name='x'>
        /// Horizontal pivot.
        /// </param>
        /// <param name='y'>
        /// Vertical pivot.
        /// </param>
        public static void Pivot(this RectTransform r, float x, float y)
        {
            // Setting the pivot through script keeps anchoredPosition, so the rect moves around
            // the new pivot. Wrap the call in LockXY to keep it in place.
            r.PivotX(x);
            r.PivotY(y);
        }

        /// <summary>
        /// Gets the horizontal pivot.
        /// </summary>
        /// <returns>
        /// The pivot x.
        /// </returns>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        public static float PivotX(this RectTransform r)
        {
            return r.pivot.x;
        }

        /// <summary>
        /// Sets the horizontal pivot.
        /// </summary>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        /// <param name='x'>
        /// Horizontal pivot.
        /// </param>
        public static void PivotX(this RectTransform r, float x)
        {
            r.pivot = r.pivot.UpdateX(x);
        }

        /// <summary>
        /// Gets the vertical pivot.
        /// </summary>
        /// <returns>
        /// The pivot y.
        /// </returns>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        public static float PivotY(this RectTransform r)
        {
            return r.pivot.y;
        }

        /// <summary>
        /// Sets the vertical pivot.
        /// </summary>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        /// <param name='y'>
        /// Vertical pivot.
        /// </param>
        public static void PivotY(this RectTransform r, float y)
        {
            r.pivot = r.pivot.UpdateY(y);
        }

        /// <summary>
        /// Gets the horizontal position of the pivot of the RectTransform in canvas
        /// </summary>
        /// <returns>
        /// The position horizontal.
        /// </returns>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        public static float PivotPosX(this RectTransform r)
        {
            // Measured from the parent's left edge. Under stretch the value comes from Left(),
            // whose stretch branch does not call back here.
            HAnchors horizontal = r.HAnchor();
            if(horizontal == HAnchors.Stretch) 
                return r.Left() + (r.PivotX() * r.Width());

            // Example: anchorMin.x 0.5, parent 400 and anchoredPosition.x 10 give 210.
            return (r.anchorMin.x * r.ParentWidth()) + r.AnchorPosX();
        }

        /// <summary>
        /// Sets the horizontal position of the pivot of the RectTransform in canvas
        /// </summary>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        /// <param name='x'>
        /// Pivot position on the horizontal axis.
        /// </param>
        public static void PivotPosX(this RectTransform r, float x)
        {
            HAnchors horizontal = r.HAnchor();
            // Under stretch this goes through Left(), so only the left edge moves and the width
            // changes.
            if(horizontal == HAnchors.Stretch)
                r.Left(x - (r.PivotX() * r.Width()));
            else
                r.AnchorPosX(x - (r.anchorMin.x * r.ParentWidth()));
        }

        /// <summary>
        /// Gets the vertical position of the pivot of the RectTransform in canvas
        /// </summary>
        /// <returns>
        /// The position vertical.
        /// </returns>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        public static float PivotPosY(this RectTransform r)
        {
            // Measured up from the parent bottom, unlike Top(). The stretch branch derives the
            // value from Top() and flips it.
            VAnchors vertical = r.VAnchor();
            if(vertical == VAnchors.Stretch) 
                return r.ParentHeight() - r.Top() - ((1f - r.PivotY()) * r.Height());

            // Example: anchorMin.y 1, parent 400 and anchoredPosition.y -70 give 330.
            return (r.anchorMin.y * r.ParentHeight()) + r.AnchorPosY();
        }

        /// <summary>
        /// Sets the vertical position of the pivot of the RectTransform in canvas
        /// </summary>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        /// <param name='y'>
        /// Pivot position on the vertical axis.
        /// </param>
        public static void PivotPosY(this RectTransform r, float y)
        {
            VAnchors vertical = r.VAnchor();
            // Under stretch this goes through Top(), which changes only offsetMax.y, so the height
            // changes instead of the rect moving.
            if(vertical == VAnchors.Stretch) 
                r.Top(r.ParentHeight() - y - ((1f - r.PivotY()) * r.Height()));
            else
                r.AnchorPosY(y - (r.anchorMin.y * r.ParentHeight()));
        }

        /// <summary>
        /// Gets the horizontal offset from left relative to the parent width
        /// </summary>
        /// <returns>
        /// The minimum x.
        /// </returns>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        public static float OffsetMinX(this RectTransform r)
        {
            // Unity's offsetMin is the lower-left corner's offset from the lower-left anchor, so
            // this value is relative to the anchor, not to the parent edge.
            return r.offsetMin.x;
        }

        /// <summary>
        /// Sets the horizontal offset from left relative to the parent width
        /// </summary>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        /// <param name='x'>
        /// Horizontal offset from left.
        /// </param>
        public static void OffsetMinX(this RectTransform r, float x)
        {
            r.offsetMin = r.offsetMin.UpdateX(x);
        }

        /// <summary>
        /// Gets the vertical offset from bottom relative to the parent height
        /// </summary>
        /// <returns>
        /// The minimum y.
        /// </returns>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        public static float OffsetMinY(this RectTransform r)
        {
            return r.offsetMin.y;
        }

        /// <summary>
        /// Sets the vertical offset from bottom relative to the parent height
        /// </summary>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        /// <param name='y'>
        /// Vertical offset from bottom.
        /// </param>
        public static void OffsetMinY(this RectTransform r, float y)
        {
            r.offsetMin = r.offsetMin.UpdateY(y);
        }

        /// <summary>
        /// Gets the horizontal offset from right relative to the parent width
        /// </summary>
        /// <returns>
        /// The maximum x.
        /// </returns>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        public static float OffsetMaxX(this RectTransform r)
        {
            return r.offsetMax.x;
        }

        /// <summary>
        /// Sets the horizontal offset from right relative to the parent width
        /// </summary>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        /// <param name='x'>
        /// Horizontal offset from right.
        /// </param>
        public static void OffsetMaxX(this RectTransform r, float x)
        {
            r.offsetMax = r.offsetMax.UpdateX(x);
        }

        /// <summary>
        /// Gets the vertical offset from top relative to the parent height
        /// </summary>
        /// <returns>
        /// The maximum y.
        /// </returns>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        public static float OffsetMaxY(this RectTransform r)
        {
            // offsetMax.y is the top edge's offset from the upper anchor, positive upward; Top()
            // subtracts it.
            return r.offsetMax.y;
        }

        /// <summary>
        /// Sets the vertical offset from top relative to the parent height
        /// </summary>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        /// <param name='y'>
        /// Vertical offset from top.
        /// </param>
        public static void OffsetMaxY(this RectTransform r, float y)
        {
            r.offsetMax = r.offsetMax.UpdateY(y);
        }

        /// <summary>
        /// Locks the current anchor horizontal position during changes with callback
        /// </summary>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        /// <param name='callback'>
        /// Callback.
        /// </param>
        public static void LockAnchorX(this RectTransform r, Action<RectTransform> callback)
        {
            // Restores the raw anchoredPosition.x, not the on-screen spot. If the callback changes
            // anchors, the same value places the rect relative to the new anchor.
            float anchorPosX = r.AnchorPosX();
            callback(r);
            r.AnchorPosX(anchorPosX);
        }

        /// <summary>
        /// Locks the current anchor vertical position during changes with callback
        /// </summary>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        /// <param name='callback'>
        /// Callback.
        /// </param>
        public static void LockAnchorY(this RectTransform r, Action<RectTransform> callback)
        {
            float anchorPosY = r.AnchorPosY();
            callback(r);
            r.AnchorPosY(anchorPosY);
        }
        
        /// <summary>
        /// Locks the current left and width during changes with callback
        /// </summary>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        /// <param name='callback'>
        /// Callback.
        /// </param>
        public static void LockX(this RectTransform r, Action<RectTransform> callback)
        {
            // Left and width are read before the callback and re-expressed under whatever anchors
            // and pivot it leaves, so the rect keeps its place while its anchoring changes.
            // ParentWidth() is read after the callback.
            float left = r.Left();
            float width = r.Width();
            callback(r);
            r.LeftWidth(left, width);
        }

        /// <summary>
        /// Locks the current top and height during changes with callback
        /// </summary>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        /// <param name='callback'>
        /// Callback.
        /// </param>
        public static void LockY(this RectTransform r, Action<RectTransform> callback)
        {
            float top = r.Top();
            float height = r.Height();
            callback(r);
            r.TopHeight(top, height);
        }

        /// <summary>
        /// Locks the current position and size with callback
        /// </summary>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        /// <param name='callback'>
        /// Callback.
        /// </param>
        public static void LockXY(this RectTransform r, Action<RectTransform> callback)
        {
            // Acts as LockX and LockY together; the Bound setter writes x before y.
            var bound = r.Bound();
            callback(r);
            r.Bound(bound);
        }

        /// <summary>
        /// Locks the left position from being changed during callback.
        /// </summary>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        /// <param name='callback'>
        /// Callback.
        /// </param>
        public static void LockLeft(this RectTransform r, Action<RectTransform> callback)
        {
            // Only the left is restored, and any width the callback set is kept. Under stretch,
            // restoring the left moves only the left edge.
            float left = r.Left();
            callback(r);
            r.Left(left);
        }

        /// <summary>
        /// Locks the top position from being changed during callback.
        /// </summary>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        /// <param name='callback'>
        /// Callback.
        /// </param>
        public static void LockTop(this RectTransform r, Action<RectTransform> callback)
        {
            float top = r.Top();
            callback(r);
            r.Top(top);
        }

        /// <summary>
        /// Locks the topLeft position from being changed during callback.
        /// </summary>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        /// <param name='callback'>
        /// Callback.
        /// </param>
        public static void LockTopLeft(this RectTransform r, Action<RectTransform> callback)
        {
            float left = r.Left();
            float top = r.Top();
            callback(r);
            r.Left(left);
            r.Top(top);
        }

        /// <summary>
        /// Locks the topRight position from being changed during callback.
        /// </summary>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        /// <param name='callback'>
        /// Callback.
        /// </param>
        public static void LockTopRight(this RectTransform r, Action<RectTransform> callback)
        {
            // Right is restored through Left using the width left by the callback, so a width
            // change grows leftward.
            float right = r.Right();
            float top = r.Top();
            callback(r);
            r.Right(right);
            r.Top(top);
        }

        /// <summary>
        /// Locks the bottomLeft position from being changed during callback.
        /// </summary>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        /// <param name='callback'>
        /// Callback.
        /// </param>
        public static void LockBottomLeft(this RectTransform r, Action<RectTransform> callback)
        {
            float left = r.Left();
            // Bottom is restored with the new height, so a height change grows upward from the
            // saved lower edge.
            float bottom = r.Bottom();
            callback(r);
            r.Left(left);
            r.Bottom(bottom);
        }

        /// <summary>
        /// Locks the bottomRight position from being changed during callback.
        /// </summary>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        /// <param name='callback'>
        /// Callback.
        /// </param>
        public static void LockBottomRight(this RectTransform r, Action<RectTransform> callback)
        {
            float right = r.Right();
            float bottom = r.Bottom();
            callback(r);
            r.Right(right);
            r.Bottom(bottom);
        }

        /// <summary>
        /// Locks the topCenter position from being changed during callback.
        /// </summary>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        /// <param name='callback'>
        /// Callback.
        /// </param>
        public static void LockTopCenter(this RectTransform r, Action<RectTransform> callback)
        {
            // The center stays fixed, so a width change from the callback spreads evenly to both
            // sides.
            float center = r.Center();
            float top = r.Top();
            callback(r);
            r.Center(center);
            r.Top(top);
        }

        /// <summary>
        /// Locks the bottomCenter position from being changed during callback.
        /// </summary>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        /// <param name='callback'>
        /// Callback.
        /// </param>
        public static void LockBottomCenter(this RectTransform r, Action<RectTransform> callback)
        {
            float center = r.Center();
            float bottom = r.Bottom();
            callback(r);
            r.Center(center);
            r.Bottom(bottom);
        }

        /// <summary>
        /// Locks the middleCenter position from being changed during callback.
        /// </summary>
        /// <param name='r'>
        /// The RectTransform.
        /// </param>
        /// <param name='callback'>
        /// Callback.
        /// </param>
        public static void LockMiddleCenter(this RectTransform r, Action<RectTransform> callback)
        {
            float center = r.Center();
            float middle = r.Middle();
            callback(r);
            r.Center(center);
            r.Middle(middle);
        }

        /// <summary>
        /// Aligns to another object's anchors; so it can share its parent canvas.
        /// </summary>
        /// <param name="my">my anchor is used to reference with "of"'s PivotPos. So Set this to where my position will be initially alligned to.</param>
        /// <param name="at">At is used to reference with "my" anchor where my position will be initially allighed at.</param>
        /// <param name="of">This is used to reference with "my" pivot position whwere "my" poisiton will be initially allighed at.</param>
        public static void Pos(this RectTransform r, Anchors my, Anchors at, RectTransform of)
        {
            r.Pos(my, at, of, Vector2.zero);
        }
        public static void Pos(this RectTransform r, Anchors my, Anchors at, RectTransform of, Vector2 offset)
        {
            // The point of "of" at "at", plus offset, is in top-down coordinates, so a positive
            // offset.y moves downward. It passes through of's CanvasPos and then r's LocalPos, so
            // the two may sit under different parents.
            var t = of.Pos(at) + offset;
            var canvasPos = of.CanvasPos(t);
            var localPos = r.LocalPos(canvasPos);
            r.Pos(my, localPos);
        }
        public static Vector2 Pos(this RectTransform r, Anchors anchor)
        {
            switch (anchor)
            {
                case Assets.Scripts.Unity.Anchors.TopLeft: return r.TopLeft();
                case Assets.Scripts.Unity.Anchors.TopCenter: return r.TopCenter();
                case Assets.Scripts.Unity.Anchors.TopRight: return r.TopRight();
                case Assets.Scripts.Unity.Anchors.MiddleLeft: return r.MiddleLeft();
                case Assets.Scripts.Unity.Anchors.MiddleCenter: return r.MiddleCenter();
                case Assets.Scripts.Unity.Anchors.MiddleRight: return r.MiddleRight();
                case Assets.Scripts.Unity.Anchors.BottomLeft: return r.BottomLeft();
                case Assets.Scripts.Unity.Anchors.BottomCenter: return r.BottomCenter();
                case Assets.Scripts.Unity.Anchors.BottomRight: return r.BottomRight();
                case Assets.Scripts.Unity.Anchors.Pivot: return r.PivotPos();
                // Unlisted values fall back to the middle center; the setter below ignores them
                // instead.
                default: return r.MiddleCenter();
            }
        }
        public static void Pos(this RectTransform r, Anchors anchor, Vector2 pos)
        {
            // Unlisted values leave r unchanged.
            switch (anchor)
            {
                case Assets.Scripts.Unity.Anchors.TopLeft: r.TopLeft(pos); break;
                case Assets.Scripts.Unity.Anchors.TopCenter: r.TopCenter(pos); break;
                case Assets.Scripts.Unity.Anchors.TopRight: r.TopRight(pos); break;
                case Assets.Scripts.Unity.Anchors.MiddleLeft: r.MiddleLeft(pos); break;
                case Assets.Scripts.Unity.Anchors.MiddleCenter: r.MiddleCenter(pos); break;
                case Assets.Scripts.Unity.Anchors.MiddleRight: r.MiddleRight(pos); break;
                case Assets.Scripts.Unity.Anchors.BottomLeft: r.BottomLeft(pos); break;
                case Assets.Scripts.Unity.Anchors.BottomCenter: r.BottomCenter(pos); break;
                case Assets.Scripts.Unity.Anchors.BottomRight: r.BottomRight(pos); break;
                case Assets.Scripts.Unity.Anchors.Pivot: r.PivotPos(pos); break;
            }
        }
    }
}
