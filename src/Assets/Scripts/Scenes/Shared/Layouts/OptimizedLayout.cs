/*
 * Shows a long list in a ScrollRect using a fixed pool of row rects, and binds only the rows whose
 * indices are in view. Every scroll event calls ShowPage. It maps the content offset to an index
 * range through indexFunc, sizeFunc and countFunc, returns rows that left the range to the queue,
 * and binds pooled rows to the new indices through callback and posFunc.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts;
using Assets.Scripts.Common.Extensions;
using Assets.Scripts.Unity;

namespace Assets.Scripts.Scenes.Shared.Layouts
{
    /// <summary>
    /// 优化布局，用于结合 ScrollRect 显示大量内容
    /// </summary>
    public class OptimizedLayout
    {
        /// <summary>
        /// Rects not bound to any index; this class only moves rects between here and Page.Items.
        /// </summary>
        private Queue<RectTransform> cache;
        private Action<GameObject, int> callback;

        private Func<int> countFunc;
        private Func<int> sizeFunc;
        private Func<int, Vector2> posFunc;
        private Func<float, int> indexFunc;
        private Action<RectTransform> bindFunc;

        private ScrollRect scrollRect;
        private RectTransform scrollRectContent;


        private Page page = null;

        /// <summary>
        /// ShowPage returns at once until this has run. After that it calls countFunc, sizeFunc,
        /// indexFunc and posFunc directly, so all four must be supplied.
        /// </summary>
        public void Init(
            ScrollRect scrollRect,
            List<RectTransform> cache,
            Action<GameObject, int> callback,
            Func<int> countFunc = null,
            Func<int> sizeFunc = null,
            Func<int, Vector2> posFunc = null,
            Func<float, int> indexFunc = null,
            Action<float> updateHeight = null,
            Action<RectTransform> bindFunc = null)
        {
            this.scrollRect = scrollRect;
            this.scrollRectContent = this.scrollRect.content.GetComponent<RectTransform>();
            this.scrollRect.onValueChanged.AddListener((a) => ShowPage());
            this.cache = new Queue<RectTransform>(cache);
            this.callback = callback;
            this.countFunc = countFunc;
            this.sizeFunc = sizeFunc;
            this.posFunc = posFunc;
            this.indexFunc = indexFunc;
            this.bindFunc = bindFunc;

            if (this.bindFunc != null)
            {
			    foreach (var rect in this.cache)
	            {
	                this.bindFunc(rect);
	            }
	        }
        }

        public void ShowPage(bool refresh = false)
        {
            if (scrollRect == null)
            {
                return;
            }

            // E.g. topY 300 with an indexFunc dividing by a 100-unit row gives from 3, and
            // sizeFunc 8 gives to 10, which is cut to 5 when countFunc returns 6.
            var topY = -scrollRectContent.Top();
            var fromIndex = indexFunc(topY);
            var toIndex = fromIndex + sizeFunc() - 1;
            var count = countFunc();
            if (toIndex >= count)
            {
                toIndex = count - 1;
            }

            // When the range changed, rects still in the pool are moved to top -9999 so rows just
            // recycled do not stay at their old slots.
            if (ShowPage(fromIndex, toIndex, refresh))
            {
                foreach (var v in cache)
                {
                    v.Top(-9999);
                }
            }
        }

        /// <summary>
        /// Returns false without work when the range is unchanged and refresh is false; refresh
        /// first empties the page so every index is rebound.
        /// </summary>
        private bool ShowPage(int from, int to, bool refresh)
        {
            if (refresh)
            {
                Clear();
            }

            if (page != null)
            {
                if (page.FromIndex == from && page.ToIndex == to)
                {
                    return false;
                }

                // Rows outside the new range go back to the pool before new rows are taken, so
                // they can be reused in the same pass.
                for (var i = page.FromIndex; i <= page.ToIndex; i++)
                {
                    if (i < from || i > to)
                    {
                        if (page.Items.ContainsKey(i))
                        {
                            cache.Enqueue(page.Items[i]);
                            page.Items.Remove(i);
                        }
                    }
                }
            }
            else
            {
                page = new Page();
            }

            page.FromIndex = from;
            page.ToIndex = to;

            for (var i = from; i <= to; i++)
            {
                // Indices already shown keep their rect; if the pool runs out, the remaining
                // indices stay unbound until a later pass.
                if (!page.Items.ContainsKey(i) && cache.Count > 0)
                {
                    var rect = cache.Dequeue();
                    callback.Raise(rect.gameObject, i);
                    rect.TopLeft(posFunc(i));
                    page.Items[i] = rect;
                }
            }

            return true;
        }

        /// <summary>
        /// Linear search of the shown rows; returns -1 when the rect is pooled or no page exists.
        /// </summary>
        public int GetItemIndex(RectTransform item)
        {
            if (page == null)
            {
                return -1;
            }

            foreach (var kv in page.Items)
            {
                if (kv.Value == item)
                {
                    return kv.Key;
                }
            }

            return -1;
        }

        /// <summary>
        /// Returns every shown rect to the pool and drops the page, so the next ShowPage rebinds
        /// the whole range.
        /// </summary>
        public void Clear()
        {
            if (page != null)
            {
                foreach (var kv in page.Items)
                {
                    cache.Enqueue(kv.Value);
                }

                page = null;
            }
        }

        /// <summary>
        /// Rebinds only an index that currently holds a rect; other indices get bound when scrolled
        /// into view.
        /// </summary>
        public void UpdateItem(int index)
        {
            if (page != null && index >= page.FromIndex && index <= page.ToIndex && page.Items.ContainsKey(index))
            {
                var rect = page.Items[index];
                callback.Raise(rect.gameObject, index);
            }
        }

        /// <summary>
        /// Inclusive index range last shown; Items can lack indices that found no pooled rect.
        /// </summary>
        private class Page
        {
            public int FromIndex;
            public int ToIndex;
            public Dictionary<int, RectTransform> Items = new Dictionary<int, RectTransform>();
        }
    }
}
