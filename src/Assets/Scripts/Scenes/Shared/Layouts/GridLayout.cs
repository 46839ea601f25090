/*
 * Lays out the active children of an item container as a grid with a fixed column count, moving
 * each item's RectTransform and then resizing this object's own RectTransform to fit the rows.
 * Arrange gathers the items, putting any exception objects first, and hands them to ArrangeItems.
 * ArrangeItems clears old separators, switches to the no-data view when the item count equals the
 * exception count, and otherwise dispatches on alignement. Both placement routines walk rows
 * downward with a falling y, placing a separator prefab between rows, and finally set the height.
 * AutoSize is a separate sizing pass; ClearItems, AddItem and Prepare manage the container
 * children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Forms;
using Assets.Scripts.Scenes.Root;
using Assets.Scripts.Unity;
using UnityEngine;
using UnityEngine.UI;


namespace Assets.Scripts.Scenes.Shared.Layouts
{
    public class GridLayout : LayoutBase, IAppliable
    {

        public enum Alignment { LeftRight, Center }

        /// <summary>
        /// X centers of each column for left-right layout, rebuilt on every ArrangeLeftRight call
        /// from the current width.
        /// </summary>
        private float[] colCenters;

        public int cols = 1;
        public float itemWidth = 200;
        public float itemHeight = 100;
        public float itemSpacing = 10;
        public GameObject[] exceptions;

        public GameObject itemContainer;
        public GameObject sepratorContainer;
        public GameObject noData;

        public Alignment alignement;

        public Padding padding;
        public GameObject prefabSeparator;

        /// <summary>
        /// Caches the RectTransform lookups made while arranging and clearing.
        /// </summary>
        ComponentCache cc = new ComponentCache();

        public GameObject[] GetItems()
        {
            // Only active children are returned, so hidden items take no grid cell.
            return itemContainer.Children().Where(m => m.activeSelf).ToArray();
        }

        public override void Arrange()
        {
            ArrangeItems(this.GetItems());
        }
        public override void Arrange(GameObject[] items)
        {
            // Puts the exceptions ahead of the items so they fill the first cells; only the first
            // exception is checked for presence, which stops them being added twice.
            if(exceptions != null && exceptions.Length > 0 && items.Contains(exceptions[0]) == false)
            {
                var ilist = new List<GameObject>();
                ilist.AddRange(exceptions);
                ilist.AddRange(items);
                items = ilist.ToArray();
            }
            ArrangeItems(items);
        }

        void ArrangeItems(GameObject[] items)
        {
            // An inactive grid is not laid out, and its existing separators are left in place.
            if (gameObject.activeSelf == false) return;
            // Separators are rebuilt from scratch on every pass, so the previous ones must go
            // before new rows add more.
            if (sepratorContainer != null)
            {
                UI.Clear(sepratorContainer);
            }
            if(itemContainer == null)
            {
                return;
            }
            // The counts match only when every item is an exception, so there is nothing real to
            // show.
            if(items.Length == exceptions.Length) // no actual data
            {
                

                cc.GetComponent<RectTransform>(this).Height(0);

                this.itemContainer.Hide();
                this.sepratorContainer.Hide();
                this.noData.Show();

                if(noData != null)
                {
                    var thisRT = cc.GetComponent<RectTransform>(this);
                    // Resizing the grid to the no-data view's height, done inside LockTop as in
                    // the arrange routines below.
                    thisRT.LockTop(a => {
                        thisRT.Height(cc.GetComponent<RectTransform>(noData).Height());
                    });
                }
                return;
            }
            else
            {
                this.itemContainer.Show();
                this.sepratorContainer.Show();
                this.noData.Hide();
            }
            switch (alignement)
            {
                case Alignment.LeftRight:
                    ArrangeLeftRight(items);
                    break;
                case Alignment.Center:
                    ArrangeCenter(items);
                    break;
            }
        }

        void ArrangeLeftRight(GameObject[] items)
        {

            var thisRT = cc.GetComponent<RectTransform>(this);
            // The space left for spreading column centers; for example, width 1000, itemWidth 200
            // and padding.deltaWidth 40 give 760, and with 4 columns the centers sit 253.3 apart,
            // starting at 100 plus padding.left.
            var itemsWidth = thisRT.Width() - itemWidth - padding.deltaWidth;
            var deltaWidth = itemsWidth / (cols - 1);
            colCenters = new float[cols];
            for (int i = 0; i < cols; ++i)
            {
                colCenters[i] = (itemWidth / 2) + i * deltaWidth + padding.left;
            }
            // j is the column within the current row, y is the top of the current row (negative,
            // measured down from the top), and h is that row's height.
            int j = 0;
            float y = -padding.top;
            float h = itemHeight;
            for (int i = 0; i < items.Length; ++i)
            {
                // Inactive items are skipped without using up a column.
                if (items[i].activeSelf == false) continue;
                // Wrapping to a new row moves y past the previous row, half the spacing, any
                // separator, then the other half; with height 100, spacing 10 and a 2-high
                // separator, y drops by 112.
                if (j >= cols)
                {
                    j = 0;
                    y -= h;
                    y -= itemSpacing / 2;

                    if (prefabSeparator != null)
                    {
                        var sep = UI.Create<RectTransform>(prefabSeparator, sepratorContainer);
                        sep.Pivot(0.5f, 1);
                        sep.AnchorPosY(y);
                        y -= sep.Height();
                    }

                    y -= itemSpacing / 2;
                    // The new row starts again from itemHeight and grows only in variable-height
                    // mode.
                    h = itemHeight;
                }

                var itemRT = cc.GetComponent<RectTransform>(items[i]);

                // A single column stretches across the full width at x 0, so colCenters is not
                // read.
                if(cols == 1)
                {
                    itemRT.LockXY(a => {
                        itemRT.Anchors(HAnchors.Stretch, VAnchors.Top);
                        itemRT.Pivot(0.5f, 1);
                    });
                    itemRT.AnchorPos(0, y); // if items only has 1 column then dont bother anchoring to left column
                }
                else
                {
                    itemRT.LockXY(a => {
                        itemRT.Anchors(HAnchors.Left, VAnchors.Top);
                        itemRT.Pivot(0.5f, 1);
                    });
                    itemRT.AnchorPos(colCenters[j], y);
                }
                

                // When itemHeight is zero or less, rows are variable height and take the tallest
                // item in the row.
                if (itemHeight <= 0 && h < itemRT.Height())
                {
                    h = itemRT.Height();
                }

                j++;
            }

            // The height is the distance from the top to the bottom of the last row plus bottom
            // padding; with top 10, two 100-high rows, spacing 10, no separator and bottom 10, y
            // ends at -120 and the height is 230.
            thisRT.LockTop(a =>
            {
                thisRT.Height(Mathf.Abs(y - h - padding.bottom));
            });

        }

        
        void ArrangeCenter(GameObject[] items)
        {
            var thisRT = cc.GetComponent<RectTransform>(this);
            var y = -padding.top;
            
            // Filtering first keeps the Skip/Take row slices contiguous, unlike the in-loop
            // skipping in ArrangeLeftRight.
            items = items.Where(m => m.activeSelf).ToArray();
            
            float h = itemHeight;
            // Each iteration places one row of up to cols items.
            for (int i = 0; i < items.Length; i += cols)
            {
                if (i > 0)
                {
                    y -= h;
                    y -= itemSpacing / 2;
                    if (prefabSeparator != null)
                    {
                        var sep = UI.Create<RectTransform>(prefabSeparator, sepratorContainer);
                        sep.Pivot(0.5f, 1);
                        sep.AnchorPosY(y);
                        y -= sep.Height();
                    }
                    y -= itemSpacing / 2;
                    h = itemHeight;
                }
                var row = items.Skip(i).Take(cols).ToArray();
                // Offsets the first item so the row is centered on the anchor; three 200-wide
                // items land at -200, 0 and 200, with no horizontal spacing.
                float x = -itemWidth * (row.Length - 1) / 2.0f;
                int j = 0;
                foreach (var item in row)
                {
                    var itemRT = cc.GetComponent<RectTransform>(item);
                    itemRT.LockXY(a =>
                    {
                        itemRT.Anchors(HAnchors.Center, VAnchors.Top);
                        itemRT.Pivot(0.5f, 1);
                    });
                    itemRT.AnchorPos(x + j * itemWidth, y);

                    j++;
                    if (itemHeight <= 0 && h < itemRT.Height())
                    {
                        h = itemRT.Height();
                    }
                }
            }

            thisRT.LockTop(a => {
                thisRT.Height(Mathf.Abs(y - h - padding.bottom));
            });
        }


        public void AutoSize()
        {
            var rt = this.GetComponent<RectTransform>();
            if (rt != null)
            {
                float width = 0;
                float height = 0;

                var items = this.GetItems();

                // if items arent uniform then get bounding box
                if (itemHeight == 0 || itemWidth == 0)
                {
                    // The extremes start at zero, so the measured box always includes the origin.
                    float top = 0;
                    float bottom = 0;
                    float left = 0;
                    float right = 0;
                    foreach (var child in items)
                    {
                        var childrt = child.GetComponent<RectTransform>();
                        top = Mathf.Min(top, childrt.Top());
                        left = Mathf.Min(left, childrt.Left());

                        bottom = Mathf.Max(bottom, childrt.Bottom());
                        right = Mathf.Max(right, childrt.Right());
                    }
                    // Padding pushes the box outward on every side.
                    top -= padding.top;
                    left -= padding.left;

                    bottom += padding.bottom;
                    right += padding.right;

                    width = Mathf.Abs(right - left);
                    height = Mathf.Abs(bottom - top);
                }
                else
                {

                    // Fixed-size case: 5 items, 2 columns, 200x100, spacing 10 and padding 10 on
                    // each side give a width of 420 and, with 3 rows, a height of 10 + 330 - 10 +
                    // 10 = 340.
                    width = padding.left + (Mathf.Min(items.Length, cols) * (itemWidth)) + padding.right;
                    height = padding.top + (Mathf.Ceil((float)items.Length / cols) * (itemHeight + itemSpacing)) - itemSpacing + padding.bottom;
                }


                // Both dimensions are written at once, replacing any earlier size.
                rt.sizeDelta = new Vector2(width, height);
            }
        }

        #region Overrides

        

        /// <summary>
        /// IAppliable entry point; runs a full Arrange over the active children.
        /// </summary>
        public void Apply()
        {
            Arrange();
        }
        public override void ClearItems(bool caching = false)
        {
            // The containers are registered with the active root scene's cache before they are
            // cleared.
            if(caching)
            {
                RootScene.Active.cache.RegisterLocal(itemContainer);
                RootScene.Active.cache.RegisterLocal(sepratorContainer);
            }

            if (itemContainer != null)
            {
                UI.Clear(itemContainer, exceptions);
            }
            if (sepratorContainer != null)
            {
                UI.Clear(sepratorContainer);
            }

            // An emptied grid shows the no-data view; ArrangeItems hides it again once real items
            // exist.
            if (noData != null)
            {
                this.Show(noData);
            }
            // Collapses the grid and resets its vertical position so the next Arrange starts from
            // an empty state.
            var container = cc.GetComponent<RectTransform>(this);
            container.Height(0);
            container.AnchorPosY(0);
        }
        public override GameObject AddItem(GameObject template, bool enableCache = true)
        {
            // Returns null when no container is set, the same condition IsConfigured reports.
            if (itemContainer == null) return null;
            return UI.Create(template, itemContainer.gameObject, enableCache);
        }
        public override T AddItem<T>(GameObject template, bool enableCache = true)
        {
            if (itemContainer == null)
            {
                return default(T);
            }
            return UI.Create<T>(template, itemContainer.gameObject, enableCache);
        }

        public override bool IsConfigured()
        {
            return itemContainer != null;
        }

        public override void SetNoDataMessage(string message)
        {
            if (noData != null)
            {
                // The message goes to the first Text found under the no-data object.
                noData.GetFirstChild<Text>().text = message;
            }
        }

        public override void HideNoData()
        {
            if (noData != null)
                noData.Hide();
        }

        /// <summary>
        /// Does nothing without an item container; otherwise forwards the prefab and count to
        /// UI.Prepare.
        /// </summary>
        public override void Prepare(GameObject prefab, int count)
        {
            if (itemContainer != null)
            {
                UI.Prepare(prefab, itemContainer, count);
            }
        }

        #endregion


    }
}
