/*
 * Dialog offering to buy a specific wand item. Open stores the item id and fills the message and
 * item details from Globals.Resource. The buy button then sends BuyItem for that stored id. On
 * success the price is deducted from the user's coins and WandBought is raised; on failure the
 * dialog closes as cancelled and a toast or the lack-of-money dialog is shown.
 */
using Assets.Scripts.API.Enums;
using Assets.Scripts.Common.Extensions;
using Assets.Scripts.Forms;
using static Assets.Scripts.Globals.GameResource;
using Assets.Scripts.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Scenes.Shared.Dialogs
{
	public class LackWandDialog : uiDialog
	{
		public Text lblContent;
		public Image imgItem;
		public Text lblName;
		public Text lblPrice;
		public Text lblExpire;
		public Text lblDescription;
		public Button btnBuy;
		public Button btnCancel;
		public uiExpandContainer dialogContainer;
		public uiExpandContainer itemInfoContainer;

        /// <summary>
        /// Raised with the purchased item id after a successful buy, once the coins have been
        /// reduced.
        /// </summary>
        public event System.Action<byte> WandBought;

        /// <summary>
        /// Set by Open and read when the buy button is pressed, so Open must run before a purchase.
        /// </summary>
        byte itemId;
        /// <summary>
        /// When true, the success toast is skipped; failure messages are still shown.
        /// </summary>
        public bool NoToast { get; set; }

		protected override void OnAwake()
		{
            this.OnClick(btnBuy, () =>
            {
                Globals.Net.Out.BuyItem
                ( itemId
				, price =>
                {
                    Close(false);
                    Globals.App.User.Coins -= price;
                    if (!NoToast)
                        UI.Toast("Bạn đã mua bảo bối thành công.");
                    WandBought.Raise(itemId);
                }
				, code =>
                {
                    Close(true);
                    // Result codes other than the three listed close the dialog with no message.
                    switch (code)
                    {
                        case BuyItemResult.Duplicated:
                            UI.Toast("Bạn đã sở hữu bảo bối này từ trước.");
                            break;
                        case BuyItemResult.NotAvailable:
                            UI.Toast("Loại bảo bối này không còn bán trong cửa hàng.");
                            break;
                        case BuyItemResult.NotEnoughMoney:
                            CommonDialogs.LackMoney("Bạn không có đủ tiền để mua bảo bối này.\r\n<size=24>\r\nVui lòng nạp thêm tiền hoặc hoàn thành các nhiệm vụ để nhận được các phần thưởng giá trị.</size>");
                            break;
                    }
                }
                );
            });

            this.OnClick(btnCancel, () =>
            {
                Close(true);
            });
		}

        public void Open(byte itemId, string title = "Thông báo")
		{
			this.Show();
			SetTitle(title);
			this.itemId = itemId;
			lblContent.text = GetMessage(itemId);
			
			ShoppingLookupItem wand = Globals.Resource.GetWand(itemId);
			// An unknown item leaves the image and labels with whatever they last held.
			if (wand != null)
			{
				imgItem.sprite = wand.value;
				lblName.text = wand.name;
				lblPrice.text = Globals.Formats.Number(wand.price);
				lblExpire.text = Globals.Formats.ItemDuration(wand.duration);
				lblDescription.text = wand.description;
			}
			itemInfoContainer.Expand();
			
			dialogContainer.Expand();
			base.Open();
		}
		/// <summary>
		/// Maps the three known wand ids to their prompt; any other id yields an empty message.
		/// </summary>
		string GetMessage(byte itemId)
		{
			if (itemId == Globals.Resource.knownItems.FORBID_OBSERVER_CHAT_WAND)
				return "Bạn cần mua bảo bối Cấm Luận Cờ để sử dụng chức năng này.";
			else if (itemId == Globals.Resource.knownItems.ALLOW_OBSERVER_CHAT_WAND)
				return "Bạn cần mua bảo bối Luận Cờ để được phép luận cờ trong ván đấu.";
			else if (itemId == Globals.Resource.knownItems.PREVENT_KICK_WAND)
				return "Bạn đã bị chủ bàn đuổi khỏi bàn. Bạn có muốn mua bảo bối bảo vệ không?";
			else
				return string.Empty;
		}
	}
}
