/*
 * One shop item: a byte id, display texts, days to live and price.
 */
namespace Assets.Scripts.API.ServerData
{
	public class ShoppingItemData
	{
		public byte ID;
		public string DisplayName;
		public string Description;
		public int DaysToLive;
		public int Price;
	}
}
