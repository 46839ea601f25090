/*
 * A player's name paired with a new avatar id.
 */
namespace Assets.Scripts.API.ServerData
{
	public class PlayerAvatarUpdateData
	{
		public string PlayerName;
		public byte AvatarId;
	}
}
