/*
 * Game, room, table and mode for joining a table.
 */
namespace Assets.Scripts.API.ServerData
{
	using Enums;

	public class JoinTableData
	{
		public GameIds GameId;
		public byte RoomId;
		public int TableId;
		public GameModes GameMode;
	}
}
