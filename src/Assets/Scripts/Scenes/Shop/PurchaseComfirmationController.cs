/*
 * Confirmation dialog for buying a shop item. Either Open overload fills the labels, stores the
 * item ID and opens the dialog. The typed overload also records avatar or wand, which picks the
 * noun in every message, and disables the confirm button for owned items. btnConfirm_Click sends
 * the purchase with the stored ID. On success the returned price is taken from the user's coins, a
 * toast shows, the dialog closes and BuyItemSuccess runs; a failure shows a message chosen by
 * BuyItemResult and closes the dialog.
 */
using System;
using Assets.Scripts.Common.Extensions;
using Assets.Scripts.Unity;
using Assets.Scripts.Forms;
using Assets.Scripts.API.Enums;
using Assets.Scripts.API.ServerData;
using Assets.Scripts.Scenes.Shared;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Scenes.Shop
{
    public class PurchaseComfirmationController: uiDialog
    {
        public Image imgItem;
        public Text lblItemName;
        public Text lblDescription;
        public Text lblPrice;
        
        public Text lblExpDays;
        public Button btnConfirmed;
        public Text btnConfirmedText;

        /// <summary>
        /// Starts as Asset, which is not Avatar, so messages use the non-avatar noun until the
        /// typed Open sets Avatar.
        /// </summary>
        private ShoppingItemTypes type = ShoppingItemTypes.Asset;
        private byte itemId;
        public Action BuyItemSuccess;

        /// <summary>
        /// Does not set type or touch the confirm button, so both keep the values from any earlier
        /// typed Open.
        /// </summary>
        public void Open (byte itemId, string name, string description, Sprite image, int price, int expDate)
        {
            this.itemId = itemId;

            if (image != null)
                imgItem.sprite = image;
            else
                imgItem.gameObject.SetActive(false);

            lblDescription.text = description;
            lblItemName.text = name;
            lblPrice.text = price.ToCoinString();

            lblExpDays.text = Globals.Formats.ItemDuration(expDate);
            Open();
        }

        public void btnConfirm_Click()
        {
            // The amount taken from the coin balance is the price passed back by the request, not
            // the displayed label.
            Globals.Net.Out.BuyItem(itemId, price =>
                                                 {
                                                     Globals.App.User.Coins -= price;
                                                     // The format arguments are positional: {1} is the
                                                     // noun chosen by type and {0} is the item name read
                                                     // back from the label.
                                                     UI.Toast(string.Format("Bạn đã mua {1} {0} thành công.", lblItemName.text,type == ShoppingItemTypes.Avatar ? "hình đại diện" : "bảo bối"));
                                                     this.Close(false);

                                                     if (BuyItemSuccess != null)
                                                         BuyItemSuccess();
                                                 },
                                    BuyItem_Failure);
        }

        private void BuyItem_Failure(BuyItemResult data)
        {
            
            switch (data)
            {
                case BuyItemResult.Duplicated:
                    UI.Toast(string.Format("Bạn đã sở hữu {0} này rồi.",type == ShoppingItemTypes.Avatar ? "hình đại diện" : "bảo bối"));
                    break;
                case BuyItemResult.NotAvailable:
                    UI.Toast(string.Format("Hiện {0} này không tồn tại.", type == ShoppingItemTypes.Avatar ? "hình đại diện" : "bảo bối"));
                    break;
                case BuyItemResult.NotEnoughMoney:
                    // A lack of money opens the LackMoney dialog instead of a toast; its second
                    // part uses a rich-text size tag.
                    CommonDialogs.LackMoney(string.Format("Bạn không đủ tiền để sở hữu {0} này.",type == ShoppingItemTypes.Avatar ? "hình đại diện" : "bảo bối") + "\r\n<size=24>\r\nVui lòng nạp thêm tiền hoặc hoàn thành các nhiệm vụ để nhận được các phần thưởng giá trị.</size>");
                    break;
                // Any other result shows the same text as Duplicated.
                default:
                    UI.Toast(string.Format("Bạn đã sở hữu {0} này rồi.",type == ShoppingItemTypes.Avatar ? "hình đại diện" : "bảo bối"));
                    break;
            }
            // The dialog closes after every failure message.
            this.Close(false);  
        }

        public void Open(ShoppingItemTypes type, ShoppingItemInfoData item)
        {
            this.itemId = item.ID;

            this.type = type;
            // Types other than Avatar and Wand leave the image, name and description from the
            // previous opening.
            switch (type)
            {
                case ShoppingItemTypes.Avatar:
                    {
                        var avatar = Globals.Resource.GetAvatar(item.ID);
                        if (avatar != null)
                        {
                            imgItem.sprite = avatar.value;
                            lblItemName.text = avatar.name;
                            if (avatar.description.IsNullOrWhitespace())
                            {
                                // With a blank description, the dialog content height shrinks by
                                // the description label's height; for example, 600 minus 80 gives
                                // 520.
                                var dialogRect = dialog.content.GetComponent<RectTransform>();
                                dialogRect.sizeDelta =
                                    dialogRect.sizeDelta.AddY(-lblDescription.rectTransform.sizeDelta.y);      
                            }
                            lblDescription.text = avatar.description;
                        }
                    }
                    break;
                case ShoppingItemTypes.Wand:
                    {
                        var wand = Globals.Resource.GetWand(item.ID);
                        if(wand != null)
                        {
                            imgItem.sprite = wand.value;
                            lblItemName.text = wand.name;
                            if (wand.description.IsNullOrWhitespace())
                            {
                                var dialogRect = dialog.content.GetComponent<RectTransform>();
                                dialogRect.sizeDelta =
                                    dialogRect.sizeDelta.AddY(-lblDescription.rectTransform.sizeDelta.y);      
                            }
                            lblDescription.text = wand.description;
                        }
                    }
                    break;
            }

            lblPrice.text = Globals.Formats.Number(item.Price);
            lblExpDays.text = Globals.Formats.ItemDuration(item.DaysToLive);
            // An owned item keeps the dialog viewable but disables buying and changes the button
            // caption.
            if (item.Owned)
            {
                btnConfirmed.interactable = false;
                btnConfirmedText.text = "Đang sở hữu";
            }
            else
            {
                btnConfirmed.interactable = true;
                btnConfirmedText.text = "Mua";
            }
            base.Open();
        }
    }
}
