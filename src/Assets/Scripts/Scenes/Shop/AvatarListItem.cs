/*
 * Fills an avatar row from shop data by looking up the avatar by ID. Price text, icon and a
 * cleared checkmark are set only when that avatar is found, while the ownership toggle follows
 * Owned in every case.
 */
using Assets.Scripts.Common.Extensions;
using Assets.Scripts.Forms;
using Assets.Scripts.API.ServerData;
using Assets.Scripts.Scenes.Shared.Lists;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Scenes.Shop
{
    public class AvatarListItem : ListItemBase<ShoppingItemInfoData>
    {
        public Image imgIcon;
        public Text lblPrice;
        public GameObject btnBuy;
        public GameObject objCheckmarked;
        public uiToggle tglStatus;
        public override void Bind(ShoppingItemInfoData data, int index)
        {
            var avatar = Globals.Resource.GetAvatar(data.ID);
            if (avatar != null)
            {
                lblPrice.text = Globals.Formats.Price(data.Price);
                imgIcon.sprite = avatar.value;
                objCheckmarked.SetActive(false);
            }            
            tglStatus.OnOff(data.Owned);
        }
    }
}
