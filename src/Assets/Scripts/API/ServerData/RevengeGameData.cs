/*
 * Holds one player's avatar, name, Elo, coins, lost bet money and table id, with a byte status for
 * where that player is.
 */
namespace Assets.Scripts.API.ServerData
{
	public class RevengeGameData
	{
		public enum RevengeStatus : byte
		{
			Offline = 0,
			InSameRoom = 1,
			NotInSameRoom = 2
		}

		public byte AvatarId;
		public string PlayerName;
		public int Elo;
		public int Coins;
		public int LostBetMoney;
		public RevengeStatus Status;
		public int TableId;
	}
}
