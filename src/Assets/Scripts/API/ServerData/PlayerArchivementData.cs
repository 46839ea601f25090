/*
 * Per-game player statistics: win, loss, draw and game counts, money earned, best hand, level
 * progress, rank, record counts, Elo and leaderboard position.
 */
using Assets.Scripts.API.Enums;

namespace Assets.Scripts.API.ServerData
{
	public class PlayerArchivementData
	{
		public GameIds GameId;
		public int WinCount;
		public int LoseCount;
		public int DrawCount;
		public int GameCount;
		public int MoneyEarn;
		public int BestHand;
		public int NewLevelPercent;
		public int Level;
		public int PlayerRank;
		public int WinCountRecord;
		public int BigWinCountRecord;
		public int FastWinCountRecord;
		public int ToughWinCountRecord;
		public int Elo;
		public int LeaderboardPosition;
	}
}
