/*
 * Fills an owned-wand row from a PlayerItem: sprite and name come from looking up ItemId, and the
 * remaining time is formatted for the expiry label.
 */
using static Assets.Scripts.API.ServerData.PlayerItemsData;
using Assets.Scripts.Scenes.Shared.SimpleList;
using static Assets.Scripts.Globals;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Scenes.Profile
{
    public class WandListItem : ListItemBaseGeneric<PlayerItem>
    {
        public Image imgAvatar;
        public Text lblName;
        public Text lblExpire;

        protected override void BindDataGeneric(PlayerItem data, int index)
        {
            var item = Resource.GetWand(data.ItemId);

            // When no wand matches ItemId, all three fields keep whatever they showed before.
            if (item != null)
            {
                imgAvatar.sprite = item.value;
                lblName.text = item.name;
                lblExpire.text = Formats.ItemRemains(data.RemainTime);
            }
        }
    }
}
