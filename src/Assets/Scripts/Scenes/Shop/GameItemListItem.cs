/*
 * Fills a wand row from shop data by looking up the wand by ID. Name, description, duration from
 * DaysToLive, price and icon are set only when the wand is found. The ownership toggle follows
 * Owned regardless, so with an unknown ID the other fields keep their previous values.
 */
using Assets.Scripts.Forms;
using Assets.Scripts.API.ServerData;
using Assets.Scripts.Scenes.Shared.Lists;
using UnityEngine.UI;

namespace Assets.Scripts.Scenes.Shop
{
    public class GameItemListItem : ListItemBase<ShoppingItemInfoData>
    {
        public Text lblName;
        public Text lblDescription;
        public Text lblExpDate;
        public Text lblPrice;
        public Image imgIcon;
        public uiToggle tglStatus;

        public override void Bind(ShoppingItemInfoData data, int index)
        {
            var wand = Globals.Resource.GetWand(data.ID);
            
            if (wand != null)
            {
                lblName.text = wand.name;
                lblDescription.text = wand.description;
                lblExpDate.text = Globals.Formats.ItemDuration(data.DaysToLive);
                lblPrice.text = Globals.Formats.Price(data.Price);
                imgIcon.sprite = wand.value;
            }
            
            tglStatus.OnOff(data.Owned);
        }
    }
}
