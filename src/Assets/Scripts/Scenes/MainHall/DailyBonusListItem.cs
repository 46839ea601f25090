/*
 * A daily bonus tile showing the day number, the coin amount and a tick for claimed days.
 */
using Assets.Scripts.Common.Extensions;
using Assets.Scripts.Forms;
using Assets.Scripts.Scenes.Shared.Lists;
using Assets.Scripts.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Scenes.MainHall
{
    public class DailyBonusListItem : ListItemBase<DailyBonusData>
    {
        public Text lblDays;
        public uiToggle icons;
        public Text lblBonus;
        public Image imgChecked;
        public CanvasGroup canvasGroup;

        public override void Bind(DailyBonusData data, int index)
        {
            lblDays.text = $"{Globals.Formats.Number(data.DayNo)} Ngày";
            // Amounts of 500 or more switch the icon toggle on, so 500 shows the on state and 499
            // the off state.
            icons.OnOff(data.Amount >= 500);
            lblBonus.text = $"{data.Amount.ToFullCoinString()} lượng";
        }

        public void Checked(bool value)
        {
            if (value)
            {
                imgChecked.Show();
            }
            else
            {
                imgChecked.Hide();
            }
        }

        public void Enable(bool enable)
        {
            if(canvasGroup != null)
            {
                // Without a CanvasGroup the item keeps its look. Otherwise an alpha of 1 is full
                // opacity and 0.73 dims days not yet reached.
                canvasGroup.alpha = enable ? 1f : 0.73f;
            }
        }

    }
}
