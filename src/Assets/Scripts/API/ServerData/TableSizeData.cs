/*
 * Holds a table's id with the Elo of the player in each seat.
 */
namespace Assets.Scripts.API.ServerData
{
	public class TableSizeData
	{
		public int TableId;
		public int Player1Elo;
		public int Player2Elo;
	}
}
