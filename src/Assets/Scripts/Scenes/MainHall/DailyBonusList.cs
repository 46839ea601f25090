/*
 * A list of daily bonus entries. Every day up to CurrentDay is ticked and fully opaque, later days
 * are unticked and dimmed, and only the current day uses the highlight prefab. With CurrentDay 3,
 * days 1 to 3 are ticked and day 3 is highlighted.
 */
using Assets.Scripts.Scenes.Shared.Lists;
using Assets.Scripts.Unity;
using UnityEngine;

namespace Assets.Scripts.Scenes.MainHall
{
    public class DailyBonusList : ListBase<DailyBonusListItem, DailyBonusData>
    {
        public GameObject prefabHighlight;
        public GameObject prefabNormal;
        public int CurrentDay;

        protected override void OnItemBinded(DailyBonusListItem item)
        {
            item.Checked(item.Data.DayNo <= CurrentDay);
            item.Enable(item.Data.DayNo <= CurrentDay);

            item.GetComponent<RectTransform>().AnchorPosY(0);
        }

        /// <summary>
        /// The prefab argument is ignored; the choice rests only on the day number.
        /// </summary>
        public override DailyBonusListItem CreateItem(DailyBonusData data, GameObject prefab )
        {
            if (data.DayNo == CurrentDay)
            {
                return base.CreateItem(data, prefabHighlight);
            }
            else
            {
                return base.CreateItem(data, prefabNormal);
            }
        }
    }
}
