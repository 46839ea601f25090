/*
 * Holds a shop item's id, days to live and price, and whether it is owned.
 */
namespace Assets.Scripts.API.ServerData
{
	public class ShoppingItemInfoData
	{
		public byte ID;
		public int DaysToLive;
		public int Price;
		public bool Owned;
	}
}
