/*
 * Row for one SMS package: Bind shows the service number, the price formatted by Number with a VND
 * suffix, and the coin amount formatted by Coins with a coin-unit suffix.
 */
using Assets.Scripts.Scenes.Shared.Lists;
using UnityEngine.UI;

namespace Assets.Scripts.Scenes.Payment
{
	public class SmsPayListItem : ListItemBase<SmsPayData>
	{
		#region Inspector Fields

		public Text lblCoin;
		public Text lblPrice;
		public Text lblTelNo;
		public Image imgIcon;
		public Button btnPurchase;
		#endregion

		#region Utilities
		public override void Bind(SmsPayData data, int index)
		{
			lblTelNo.text = data.TelNo;
			lblPrice.text = string.Format("{0} VND", Globals.Formats.Number(data.Price));
			lblCoin.text = string.Format("{0} lượng", Globals.Formats.Coins(data.Coins));
		}
		#endregion
	}
}
