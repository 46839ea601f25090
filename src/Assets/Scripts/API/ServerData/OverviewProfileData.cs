/*
 * Profile summary: avatar, money, level, win and loss counts, rank, and record counts for total,
 * big, fast and tough wins.
 */
using Assets.Scripts.API.Enums;

namespace Assets.Scripts.API.ServerData
{
	public class OverviewProfileData
	{
		public byte AvatarId;
		public int Money;
		public int Level;
		public int WinCount;
		public int LossCount;
		public int PlayerRank;
		public int WinCountRecord;
		public int BigWinCountRecord;
		public int FastWinCountRecord;
		public int ToughWinCountRecord;
}
}
