/*
 * Game status of the player at a given seat position.
 */
namespace Assets.Scripts.API.ServerData
{
	using Assets.Scripts.API.Enums;

	public class PlayerStatusData
	{
		public byte Position;
		public PlayerGameStatus Status;
	}
}
