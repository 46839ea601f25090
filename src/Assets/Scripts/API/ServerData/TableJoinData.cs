/*
 * Holds one table player's name, seat, status, coins, avatar, level, friend flag, Elo and observer
 * flag.
 */
namespace Assets.Scripts.API.ServerData
{
	using Enums;

	public class TableJoinData
	{
		public string PlayerName;
		public byte Position;
		public PlayerGameStatus Status;
		public int Coins;
		public byte AvatarId;
		public int Level;
		public bool IsFriend;
		public int Elo;
		public bool IsObserver;
	}
}
