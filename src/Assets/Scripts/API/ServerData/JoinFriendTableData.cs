/*
 * Game, mode, room and table of a friend's table to join.
 */
namespace Assets.Scripts.API.ServerData
{
	using Enums;

	public class JoinFriendTableData
	{
		public GameIds GameId;
		public GameModes GameMode;
		public byte RoomId;
		public int TableId;
	}
}
