/*
 * Places items one after another, left to right or top to bottom. It keeps a running offset built
 * from each item's size plus a gap that depends on what kind the previous item was. After placing,
 * the run can be scaled down to maxWidth, centred inside this object, and this object can be
 * resized to fit. Arrange with no arguments uses the active children and Apply calls it; the
 * item-management overrides hand off to the UI helpers on this object.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Forms;
using Assets.Scripts.Scenes.Root;
using Assets.Scripts.Unity;

namespace Assets.Scripts.Scenes.Shared.Layouts
{
    public class StackLayout : LayoutBase, IAppliable
    {
        /// <summary>
        /// All component lookups during arranging go through this.
        /// </summary>
        private ComponentCache cc = new ComponentCache();

        /// <summary>
        /// 使用 preferredWidth
        /// </summary>
        public bool usePreferredWidth = true;

        /// <summary>
        /// 优先使用 Text 的 preferredWidth
        /// </summary>
        public bool trimText = true;

        /// <summary>
        /// 左右排列 or 上下排列
        /// </summary>
        public bool horizontal = true;

        /// <summary>
        /// 没有间距支持的
        /// </summary>
        public GameObject[] noSpaceLeft;

        /// <summary>
        /// 右边不应有间距支持的
        /// </summary>
        public GameObject[] noSpaceRight;

        /// <summary>
        /// 图片之间的间距
        /// </summary>
        public float imageSpace;

        /// <summary>
        /// 文本的右侧间距
        /// </summary>
        public float textSpace;

        /// <summary>
        /// 会让父容器在里面的内容
        /// </summary>
        public bool centerParent;

        /// <summary>
        /// 定宽，如果超出了，会在这个范围内等比例放小
        /// </summary>
        public float maxWidth;

        /// <summary>
        /// 周边留白
        /// </summary>
        public Padding padding;

        /// <summary>
        /// 刚好合适的(宽高)尺寸
        /// </summary>
        public bool fitSize;

        public override void Arrange()
        {
            this.ArrangeItems(this.GetItems());
        }

        public override void Arrange(GameObject[] items)
        {
            this.ArrangeItems(items);
        }

        private void ArrangeItems(GameObject[] items)
        {
            if (horizontal)
            {
                this.ArrangeHorizontal(items);
            }
            else
            {
                this.ArrangeVertical(items);
            }
        }

        private void ArrangeHorizontal(GameObject[] items)
        {
            // left is the running offset; space is the gap owed after the previous item, starting
            // at 0.
            var left = padding.left;
            float space = 0;

            foreach (var gameObject in items)
            {
                // The gap is added only once the offset is positive, so with zero left padding the
                // first item sits at 0. Items listed in noSpaceLeft never get a gap before them.
                if (noSpaceLeft == null || !noSpaceLeft.Contains(gameObject))
                {
                    if (left > 0)
                    {
                        left += space;
                    }
                }

                var rt = this.cc.GetComponent<RectTransform>(gameObject);
                rt.Left(left);

                var text = this.cc.GetComponent<Text>(gameObject);
                // Text advances by its preferred width, capped at the rect's current width under
                // best fit. trimText sets the rect's width to that preferred width through
                // LockLeft.
                if (text != null && usePreferredWidth)
                {
                    left += text.resizeTextForBestFit ?
                        Mathf.Min(text.preferredWidth, rt.Width()) :
                        text.preferredWidth;

                    if (trimText)
                    {
                        rt.LockLeft(a => rt.Width(text.preferredWidth));
                    }

                    space = textSpace;
                }
                else
                {
                    // Non-text items advance by their width times horizontal scale and owe
                    // imageSpace to the next item.
                    left += rt.Width() * rt.localScale.x;
                    space = imageSpace;
                }

                // noSpaceRight cancels the gap after this item, whichever kind it was.
                if (noSpaceRight != null && noSpaceRight.Contains(gameObject))
                {
                    space = 0;
                }
            }

            left += this.padding.right;
            // Example: padding 10, a 40-wide image, imageSpace 5, then a 60-wide text and right
            // padding 10 give left positions 10 and 55 and a total of 125. With maxWidth 100 the
            // positions are scaled by 0.8 to 8 and 44, and the total becomes 100. Only positions
            // are scaled, not sizes.
            if (maxWidth > 0)
            {
                var delta = left - maxWidth;
                if (delta >= 0)
                {
                    foreach (var gameObject in items)
                    {
                        var rt = this.cc.GetComponent<RectTransform>(gameObject);
                        rt.Left(rt.Left() * maxWidth / left);
                    }

                    left = maxWidth;
                }
            }

            // Shifts every item by half the space left over in this object's width, e.g. width 200
            // and total 100 move each item 50 right. A total wider than the object gives a
            // negative shift.
            if (centerParent)
            {
                var rt = this.cc.GetComponent<RectTransform>(this);
                float width = rt.Width();
                var subScreenWidth = (width - left) / 2f;
                foreach (var gameObject in items)
                {
                    var itemRt = this.cc.GetComponent<RectTransform>(gameObject);
                    itemRt.Left(itemRt.Left() + subScreenWidth);
                }
            }

            // Sizes this object to the total, including both paddings and after any maxWidth
            // clamp.
            if (fitSize)
            {
                var rt = this.GetComponent<RectTransform>();
                rt.Width(left);
            }
        }

        /// <summary>
        /// Vertical mirror of ArrangeHorizontal using Top, heights, padding.top and padding.bottom.
        /// Here noSpaceLeft and noSpaceRight mean no gap above and below, and maxWidth caps the
        /// total height.
        /// </summary>
        private void ArrangeVertical(GameObject[] items)
        {
            var top = padding.top;
            float space = 0;

            foreach (var gameObject in items)
            {
                if (noSpaceLeft == null || !noSpaceLeft.Contains(gameObject))
                {
                    if (top > 0)
                    {
                        top += space;
                    }
                }

                var rt = this.cc.GetComponent<RectTransform>(gameObject);
                rt.Top(top);

                var text = this.cc.GetComponent<Text>(gameObject);
                if (text != null && usePreferredWidth)
                {
                    top += text.resizeTextForBestFit ?
                        Mathf.Min(text.preferredHeight, rt.Height()) :
                        text.preferredHeight;

                    if (trimText)
                    {
                        rt.LockTop(a => rt.Height(text.preferredHeight));
                    }

                    space = textSpace;
                }
                else
                {
                    top += rt.Height() * rt.localScale.y;
                    space = imageSpace;
                }

                if (noSpaceRight != null && noSpaceRight.Contains(gameObject))
                {
                    space = 0;
                }
            }

            top += this.padding.bottom;
            if (maxWidth > 0)
            {
                var delta = top - maxWidth;
                if (delta >= 0)
                {
                    foreach (var gameObject in items)
                    {
                        var rt = this.cc.GetComponent<RectTransform>(gameObject);
                        rt.Top(rt.Top() * maxWidth / top);
                    }

                    top = maxWidth;
                }
            }

            if (centerParent)
            {
                var rt = this.cc.GetComponent<RectTransform>(this);
                float height = rt.Height();
                var subScreenWidth = (height - top) / 2f;
                foreach (var gameObject in items)
                {
                    var itemRt = this.cc.GetComponent<RectTransform>(gameObject);
                    itemRt.Top(itemRt.Top() + subScreenWidth);
                }
            }

            if (fitSize)
            {
                var rt = this.GetComponent<RectTransform>();
                rt.Height(top);
            }
        }

        /// <summary>
        /// Inactive children are skipped, so hiding a child removes it from the run on the next
        /// Arrange.
        /// </summary>
        private GameObject[] GetItems()
        {
            return this.gameObject.Children().Where(m => m.activeSelf).ToArray();
        }

        public void Apply()
        {
            this.Arrange();
        }

        public override GameObject AddItem(GameObject template, bool enableCache = true)
        {
			return UI.Create(template, this.gameObject, enableCache);
        }

        public override T AddItem<T>(GameObject template, bool enableCache = true)
        {
            return UI.Create<T>(template, this.gameObject, enableCache);
        }

        /// <summary>
        /// With caching, this object is registered with the active root scene's cache before
        /// UI.Clear removes its children.
        /// </summary>
        public override void ClearItems(bool caching = false)
        {
            if (caching)
            {
                RootScene.Active.cache.RegisterLocal(this.gameObject);
            }
            
            UI.Clear(this.gameObject);
        }

        /// <summary>
        /// Always true, so list code that checks IsConfigured can add items here at any time.
        /// </summary>
        public override bool IsConfigured()
        {
            return true;
        }

        public override void Prepare(GameObject prefab, int count)
        {
            UI.Prepare(prefab, this.gameObject, count);
        }
    }
}
