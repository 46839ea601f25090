/*
 * Item id with its lifetime in days and its price.
 */
namespace Assets.Scripts.API.ServerData
{
	public class ItemInfoData
	{
		public byte ItemId;
		public int DaysToLive;
		public int Price;
	}
}
