/*
 * Holds the occupancy and id of one room, each in a byte.
 */
namespace Assets.Scripts.API.ServerData
{
	public class RoomData
	{
		public byte RoomOccupied;
		public byte RoomId;
	}
}
