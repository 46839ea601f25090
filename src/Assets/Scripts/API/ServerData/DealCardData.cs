/*
 * Seat positions of the first and second players for a card deal.
 */
namespace Assets.Scripts.API.ServerData
{
	public class DealCardData
	{
		public byte FirstPlayerPosition;
		public byte SecondPlayerPosition;
	}
}
