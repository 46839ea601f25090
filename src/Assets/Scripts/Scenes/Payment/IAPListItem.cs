/*
 * Shows one purchase pack with a tiered icon, an amount and a price label.
 */
using Assets.Scripts.Common.Extensions;
using Assets.Scripts.Scenes.Shared.Lists;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Scenes.Payment
{
    public class IAPListItem : ListItemBase<IAPData>
    {
        public Sprite[] icons;

        public Image imgIcon;
        public Text lblAmount;
        public Text lblPrice;       
        public Button btnSelect;

        /// <summary>
        /// icons is indexed by ImageId, so it needs at least four sprites for the largest pack.
        /// SetNativeSize resizes the image to each sprite's own size.
        /// </summary>
        public override void Bind(IAPData data, int index)
        {
            imgIcon.sprite = icons[data.ImageId];
            imgIcon.SetNativeSize();
            lblAmount.text = string.Format("{0} lượng", data.Amount.ToFullCoinString());
            lblPrice.text = data.Price;
        }
    }

    
}
