/*
 * Binds daily tasks into rows whose claim button raises the list's selection event with that row.
 * Each row shows name, bonus and progress, picks one of three toggle states, then re-arranges its
 * layouts.
 */
using Assets.Scripts.API.ServerData;
using Assets.Scripts.Scenes.Shared.Lists;
using Assets.Scripts.Unity;
using static Assets.Scripts.Globals;
using UnityEngine.UI;
using TMPro;
using Assets.Scripts.Forms;
using Assets.Scripts.Scenes.Shared.Layouts;
using UnityEngine;

namespace Assets.Scripts.Scenes.Rewards
{
    public class DailyQuestList : ListBase<DailyQuestListItem, DailyTaskData>
    {
        protected override void OnItemBinded(DailyQuestListItem item)
        {
            this.OnClick(item.btnClaim, item, OnItemSelected);
        }
    }

    public class DailyQuestListItem : ListItemBase<DailyTaskData>
    {
        public TextMeshProUGUI lblTitle;
        public Text lblReward;
        public Text lblProgress;
        public uiToggle states;
        public Button btnClaim;
        public LayoutBase detailLayout;
        public LayoutBase rewardLayout;

        public override void Bind(DailyTaskData data, int index)
        {
            lblTitle.text = data.Name;
            lblReward.text = Formats.Number(data.BonusMoney);

            // The current amount is capped at the target for display, so 12 of 10 shows as 10/10.
            lblProgress.text = string.Format("<color=#72A8C6FF>{0}</color>/{1}",
                Formats.Coins(data.CurrentAmount >= data.TargetAmount
                    ? data.TargetAmount
                    : data.CurrentAmount), Formats.Coins(data.TargetAmount));

            // State 2 means already received, 1 means target reached but unclaimed, 0 means still
            // in progress.
            if (data.Received)
            {
                states.SetState(2);
            }
            else
            {
                if (data.CurrentAmount < data.TargetAmount)
                {
                    states.SetState(0);
                }
                else
                {
                    states.SetState(1);
                }
            }

            // Canvases are rebuilt first so the layouts arrange against the new text sizes.
            Canvas.ForceUpdateCanvases();

            rewardLayout.Arrange();            
            detailLayout.Arrange();

            base.Bind(data, index);
        }
    }
}
