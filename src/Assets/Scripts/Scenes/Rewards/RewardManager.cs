/*
 * Maps each reward type to the icon, title and description shown for it in the reward list. Images
 * is filled in the inspector and read by index, while titles and descriptions are fixed strings
 * picked by a switch.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Scenes.Rewards
{
    [Serializable]
    public class RewardManager
    {
        public Sprite[] Images;

        public Sprite GetImage(RewardListItemType Type)
        {
            // The enum's numeric value is the array index, so Images must be ordered to match it:
            // a type whose value is 2 reads Images[2], and a value beyond the array's length
            // throws.
            return Images[(byte)Type];
        }

        public string GetTitle(RewardListItemType Type)
        {
            
            switch (Type)
            {
                case RewardListItemType.DailyQuest:
                    return "Nhiệm vụ hàng ngày";
                case RewardListItemType.FacebookReward:
                    return "Lĩnh thưởng Facebook";
                case RewardListItemType.StoreRating:
                    return "Bình chọn 5* trên Play Store";
                case RewardListItemType.LuckyBox:
                    return "Chiếc hộp may mắn";
                // A type without a case gets an empty title instead of an error.
                default:
                    return string.Empty;
            }
        }

        public string GetDescription(RewardListItemType Type)
        {
            switch (Type)
            {
                case RewardListItemType.DailyQuest:
                    return "Hoàn thành các nhiệm vụ để nhận thưởng. Các nhiệm vụ sẽ bắt đầu mỗi ngày.";
                case RewardListItemType.FacebookReward:
                    return "Mời bạn trên Facebook để nhận thưởng.";
                case RewardListItemType.StoreRating:
                    return "Viết đánh giá và bình chọn 5* trên Play Store để nhận phần quà hấp dẫn.";
                case RewardListItemType.LuckyBox:
                    return "Mỗi ngày bạn được mở một chiếc hộp may mắn với phần thưởng ngẫu nhiên.";
                default:
                    return string.Empty;
            }
        }
    }
}
