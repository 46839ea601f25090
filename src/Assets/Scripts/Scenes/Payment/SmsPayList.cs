/*
 * Lists SMS top-up packages; each row's purchase button reports that row to the base list as the
 * selected item.
 */
using Assets.Scripts.Scenes.Shared.Lists;
using Assets.Scripts.Unity;

namespace Assets.Scripts.Scenes.Payment
{
	public class SmsPayData
	{
		public int Coins;
		public int Price;
		public string TelNo;
	}

	public class SmsPayList : ListBase<SmsPayListItem, SmsPayData>
	{
		protected override void OnItemBinded(SmsPayListItem item)
		{
			this.OnClick(item.btnPurchase, item, base.OnItemSelected);
		}
	}
}
