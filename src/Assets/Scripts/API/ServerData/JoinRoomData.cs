/*
 * Room id and game id for joining a room.
 */
namespace Assets.Scripts.API.ServerData
{
	using Enums;

	public class JoinRoomData
	{
		public byte RoomId;
		public GameIds GameId;
	}
}
