/*
 * Turns an Elo rating into a rank, a star count and a display string, and updates two players'
 * ratings after a game. Ranks come from the upper bounds in GetRankMaxElo, while stars use their
 * own thresholds, so 1100 is a Beginner with one star. GetK supplies the per-rating factor used
 * here and by MatchingLogics.
 */
using Assets.Scripts.Common.Extensions;
using Assets.Scripts.Localization;
using System;
using System.Linq;

namespace Assets.Scripts.API.Logics
{
	public static class EloLogics
	{
		public enum EloRanks
		{
			Beginner      = 0,
			Amateur       = 1,
			Pro           = 2,
			Master        = 3,
			GrandMaster   = 4,
		}

		public static int GetRankMaxElo(EloRanks rank)
		{
			switch(rank)
			{
				case EloRanks.Beginner        : return 1200;
				case EloRanks.Amateur         : return 1600;
				case EloRanks.Pro             : return 2000;
				case EloRanks.Master          : return 2400;
				case EloRanks.GrandMaster     : return 1000000;
				default                       : return int.MaxValue;
			}
		}

		/// <summary>
		/// Scans ranks by ascending upper bound and returns the first one the rating is below; 1600
		/// is not below 1600, so it lands in Pro. Ratings of 1000000 or more fall through to
		/// GrandMaster.
		/// </summary>
		public static EloRanks GetEloRank(int elo)
		{
			foreach(EloRanks r in ExEnum.GetValues<EloRanks>().OrderBy(m => GetRankMaxElo(m)))
			{
				if(elo < GetRankMaxElo(r))
				{
					return r;
				}
			}

			return EloRanks.GrandMaster;
		}

		public static string GetRankTitle(int elo, bool full = true)
		{
			return GetRankTitle(GetEloRank(elo), full);
		}

		public static string GetRankTitle(EloRanks rank, bool full = true)
		{
			return Res.Text(rank, full);
		}

		public static float GetRankStar(int elo)
		{
			if(elo >= 2400) return 5f;
			if(elo >= 2000) return 4f;
			if(elo >= 1600) return 3f;
			if(elo >= 1200) return 2f;
			if(elo >= 1000) return 1f;
			return 0f;
		}

		public static string Format(int elo)
		{
			return string.Format("Elo: {0}", elo);
		}

		/// <summary>
		/// Updates elos[0] and elos[1] in place from each side's expected score; winnerPosition 0
		/// or 1 names the winner, and any other value counts as a draw with 0.5 each.
		/// </summary>
		public static void CalculateElos(int[] elos, int winnerPosition)
		{
			double eloA = elos[0];
			double eloB = elos[1];

			double qa = Math.Pow(10, eloA / 400);
			double qb = Math.Pow(10, eloB / 400);

			double ea = qa / (qa + qb);
			double eb = qb / (qa + qb);

			double ra = 0.5;
			double rb = 0.5;

			if(winnerPosition == 0)
			{
				ra = 1;
				rb = 0;
			}
			else if(winnerPosition == 1)
			{
				ra = 0;
				rb = 1;
			}

			// Each side uses the K of its own pre-game rating. Example: both at 1000 and position
			// 0 wins, so ea is 0.5, K is 25, and the deltas are 12.5 and -12.5.
			double delta1 = GetK(eloA) * (ra - ea);
			double delta2 = GetK(eloB) * (rb - eb);

			// The cast truncates toward zero, so the example ends at 1012 and 988.
			elos[0] += (int)delta1;
			elos[1] += (int)delta2;
		}

		/// <summary>
		/// Factor shrinks as the rating rises: 25 below 1600, 20 below 2000, 15 below 2400,
		/// otherwise 10.
		/// </summary>
		public static double GetK(double elo)
		{
			if(elo < 1600) return 25;
			if(elo < 2000) return 20;
			if(elo < 2400) return 15;
			return 10;
		}
	}
}
