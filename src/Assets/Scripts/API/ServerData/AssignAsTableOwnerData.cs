/*
 * Table owner settings: the allowed player count and a password.
 */
namespace Assets.Scripts.API.ServerData
{
	public class AssignAsTableOwnerData
	{
		public byte NumberOfAllowedPlayers;
		public string Password;
	}
}
