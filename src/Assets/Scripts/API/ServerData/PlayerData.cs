/*
 * Basic player data: name, coins, avatar id and Elo.
 */
namespace Assets.Scripts.API.ServerData
{
	public class PlayerData
	{
		public int Coins;
		public string PlayerName;
		public byte AvatarId;
		public int Elo;
	}
}
