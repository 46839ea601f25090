/*
 * A dialog that shows the daily bonus track for a given day count and sends the claim request when
 * it opens. On the next update it scrolls the list so the current day's item sits in the
 * horizontal middle, if that item would otherwise lie past the middle. The animate flag makes this
 * scroll happen only once per Open.
 */
using Assets.Scripts.Forms;
using Assets.Scripts.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Scenes.MainHall
{
    public class DailyBonusController : uiDialog
    {
        public DailyBonusList lstDailyBonus;

        private bool animate;

        private int current = 1;

        public void Open(int days)
        {
            current = days;
            lstDailyBonus.CurrentDay = current;
            lstDailyBonus.Bind(DailyBonusData.Data);

            Globals.Net.Out.ClaimContinousDailyBonus();
            animate = true;

            Open();
        }

        protected override void OnUpdate()
        {
            var scrollRect = lstDailyBonus.GetComponent<ScrollRect>();

            if (animate)
            {
                var rectTransform = lstDailyBonus.GetComponent<RectTransform>();
                Canvas.ForceUpdateCanvases();

                // Items is zero-based while days start at one, so day 3 uses Items[2]. The new
                // content x is its current local x minus the item's local x plus half the width,
                // which moves that item to the centre.
                if (lstDailyBonus.Items[current - 1].transform.position.x > rectTransform.Width() / 2)
                {
                    scrollRect.content.anchoredPosition = new Vector2(scrollRect.transform.InverseTransformPoint(scrollRect.content.position).x - scrollRect.transform.InverseTransformPoint(lstDailyBonus.Items[current - 1].transform.position).x + rectTransform.Width() / 2, 0);
                }

                animate = false;
            }
        }
    }
}
