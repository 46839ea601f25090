/*
 * Holds one player's name with the byte id of their avatar.
 */
namespace Assets.Scripts.API.ServerData
{
	public class TopOneData
	{
		public string PlayerName;
		public byte AvatarId;
	}
}
