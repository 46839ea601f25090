/*
 * Binds RewardData into rows showing its icon, title and description; the list type adds nothing
 * to ListBase.
 */
using Assets.Scripts.Scenes.Shared.Lists;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Scenes.Rewards
{
    public class RewardList : ListBase<RewardListItem,RewardData>
    {
        
    }

    public class RewardListItem : ListItemBase<RewardData>
    {
        public Image imgIcon;
        public Text lblTitle;
        public Text lblDescription;

        public override void Bind(RewardData data, int index)
        {
            imgIcon.sprite = data.Icon;
            lblTitle.text = data.Title;
            lblDescription.text = data.Description;
        }
    }
}
