/*
 * Holds a table's bet coins and its players. Each nested player record has its seat, status,
 * coins, avatar, level, Elo and an observer flag.
 */
namespace Assets.Scripts.API.ServerData
{
	using Enums;

	public class TableDetailData
	{
		public class TablePlayer
		{
			public string PlayerName;
			public byte Position;
			public PlayerGameStatus Status;
			public int Coins;
			public byte AvatarId;
			public int Level;
			public bool Friend;
			public int Elo;
			public bool IsObserver;
		}

		public int BetCoin;
		public TablePlayer[] Players;
	}
}
