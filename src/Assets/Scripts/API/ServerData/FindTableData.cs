/*
 * Location of a found table, given as game, room id and table id.
 */
namespace Assets.Scripts.API.ServerData
{
	using Enums;

	public class FindTableData
	{
		public GameIds GameId;
		public byte RoomId;
		public int TableId;
	}
}
