/*
 * Maps a trophy win count to one of six levels and builds titles and texts for them.
 * GetLevelMinCount is the one threshold table, read by GetLevel, GetNextLevelMinPoints and both
 * description methods, while GetNextLevel steps the underlying byte by one. The trophy type only
 * picks message wording; titles depend on the level alone.
 */
using Assets.Scripts.Common.Extensions;
using Assets.Scripts.Localization;
using System;
using System.Linq;

namespace Assets.Scripts.API.Logics
{
	public static class AchievementLogics
	{
		/// <summary>
		/// Values run consecutively from 0 to 5, which GetNextLevel relies on when it adds one to
		/// the byte value.
		/// </summary>
		public enum TrophyLevels : byte
		{
			None = 0,
			Beginner = 1,
			Amateur = 2,
			Professional = 3,
			Expert = 4,
			Super = 5
		}

		public enum TrophyTypes : byte
		{
			BigWin = 0,
			FastWin = 1,
			ToughWin = 2
		}

		/// <summary>
		/// Minimum win count per level; an undefined value yields int.MaxValue so no count ever
		/// reaches it.
		/// </summary>
		public static int GetLevelMinCount(TrophyLevels level)
		{
			switch(level)
			{
				case TrophyLevels.None:
					return 0;

				case TrophyLevels.Beginner:
					return 5;

				case TrophyLevels.Amateur:
					return 20;

				case TrophyLevels.Professional:
					return 100;

				case TrophyLevels.Expert:
					return 500;

				case TrophyLevels.Super:
					return 10000;

				default:
					return int.MaxValue;
			}
		}

		/// <summary>
		/// Tries levels from the highest threshold down and returns the first one met; for example
		/// 150 fails Super and Expert and returns Professional (100). Negative counts meet no
		/// threshold and fall back to None.
		/// </summary>
		public static TrophyLevels GetLevel(int points)
		{
			foreach(TrophyLevels level in ExEnum.GetValues<TrophyLevels>().OrderByDescending(m => GetLevelMinCount(m)))
			{
				if(points >= GetLevelMinCount(level))
				{
					return level;
				}
			}

			return TrophyLevels.None;
		}

		/// <summary>
		/// Super has no successor, so it returns itself; GetNextLevelDescription compares the
		/// result with the input to detect the top level.
		/// </summary>
		public static TrophyLevels GetNextLevel(TrophyLevels current)
		{
			if(Enum.IsDefined(typeof(TrophyLevels), (TrophyLevels)((byte)current + 1)))
			{
				return (TrophyLevels)((byte)current + 1);
			}

			return current;
		}

		public static string GetLevelTitle(TrophyTypes type, int points)
		{
			return GetLevelTitle(type, GetLevel(points));
		}

		/// <summary>
		/// The type parameter is not read; the title is the localized text for the level.
		/// </summary>
		public static string GetLevelTitle(TrophyTypes type, TrophyLevels level)
		{
			return Res.Text(level);
		}

		/// <summary>
		/// The message embeds the level's minimum count, for example 20 for Amateur; an unknown
		/// type returns an empty string.
		/// </summary>
		public static string GetLevelDescription(TrophyTypes type, TrophyLevels level)
		{
			if(level == TrophyLevels.None)
			{
				return "Bạn chưa đủ điều kiện tối thiểu để đạt được danh hiệu.";
			}

			switch(type)
			{
				case TrophyTypes.BigWin:
					return string.Format("Danh hiệu đạt được khi có {0} trận thắng trên 100.000 lượng.", GetLevelMinCount(level));

				case TrophyTypes.FastWin:
					return string.Format("Danh hiệu đạt được khi có {0} trận thắng dưới 3 phút.", GetLevelMinCount(level));

				case TrophyTypes.ToughWin:
					return string.Format("Danh hiệu đạt được khi có {0} trận thắng đối thủ có điểm Elo cao hơn.", GetLevelMinCount(level));

				default:
					return string.Empty;
			}
		}

		/// <summary>
		/// Quotes the next level's threshold, for example 20 when at Beginner; at Super the next
		/// level equals the current one, so the fixed top-level message is returned.
		/// </summary>
		public static string GetNextLevelDescription(TrophyTypes type, TrophyLevels level)
		{
			TrophyLevels newLevel = GetNextLevel(level);
			if(newLevel != level)
			{
				switch(type)
				{
					case TrophyTypes.BigWin:
						return string.Format("Thắng trên {0} trận để đạt danh hiệu tiếp theo.", GetLevelMinCount(newLevel));

					case TrophyTypes.FastWin:
						return string.Format("Thắng trên {0} trận để đạt danh hiệu tiếp theo.", GetLevelMinCount(newLevel));

					case TrophyTypes.ToughWin:
						return string.Format("Thắng trên {0} trận để đạt danh hiệu tiếp theo.", GetLevelMinCount(newLevel));

					default:
						return string.Empty;
				}
			}

			return "Đây là danh hiệu cao nhất.";
		}

		/// <summary>
		/// At Super this returns Super's own 10000, because GetNextLevel does not advance past it.
		/// </summary>
		public static int GetNextLevelMinPoints(TrophyLevels level)
		{
			return GetLevelMinCount(GetNextLevel(level));
		}
	}
}
