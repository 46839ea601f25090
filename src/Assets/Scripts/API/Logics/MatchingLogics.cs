/*
 * Builds windows of acceptable bet money and Elo around a player or a table, and ranks candidates
 * by how close they fall to the window's centre. A player's money yields a bet window and a
 * table's bet yields a money window, both from powers of 1.5, 1.75 and 2; both Elo windows share
 * one formula built on EloLogics.GetK. ScoreTable and ScorePlayer turn the normalised distance on
 * each axis into a score that is 1 at the centre and drops with distance, and the Compare methods
 * order by that score.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.API.Logics
{
	public class MatchingLogics
	{
		/// <summary>
		/// Base ratios for the money windows; the average constant is their midpoint, 1.75.
		/// </summary>
		private const float MIN_GAME_RATIO = 1.5f;
		private const float MAX_GAME_RATIO = 2;
		private const float AVERAGE_GAME_RATIO = (MIN_GAME_RATIO + MAX_GAME_RATIO) / 2;
		/// <summary>
		/// Evaluates to 3, so the Elo window reaches further below the centre than above it, where
		/// 2.5 applies.
		/// </summary>
		private const float LOWER_ELO_RATIO = 1.5f * 2;
		private const float UPPER_ELO_RATIO = 2.5f;

		public MatchingLogics()
		{
		}

		public static MatchingPlayerRange GetMatchingRange(MatchingPlayer player)
		{
			MatchingPlayerRange result = new MatchingPlayerRange();

			// A player with no money gets an all-zero bet window.
			if(player.Money == 0)
			{
				result.MinBetMoney = 0;
				result.MaxBetMoney = 0;
				result.AverageBetMoney = 0;
			}
			else
			{
				// Example: money 10000 gives log 4 and divisors 5, 16 and 9 (from 5.06, 16 and
				// 9.38), so bets of 625 to 2000 with average 1111. Money of 1 makes every divisor
				// 1.
				float log = Mathf.Log10(player.Money);

				// 1.5 ^ log(player.Money)
				int minValue = Mathf.RoundToInt(Mathf.Pow(MIN_GAME_RATIO, log));

				// 2 ^ log(player.Money)
				int maxValue = Mathf.RoundToInt(Mathf.Pow(MAX_GAME_RATIO, log));

				// 1.75 ^ log(player.Money)
				int avgValue = Mathf.RoundToInt(Mathf.Pow(AVERAGE_GAME_RATIO, log));

				// The larger divisor gives the smaller bet, so MinBetMoney divides by maxValue and
				// MaxBetMoney by minValue.
				result.MinBetMoney = NormalizeBetMoney(player.Money / maxValue, player.Money);
				result.MaxBetMoney = NormalizeBetMoney(player.Money / minValue, player.Money);
				result.AverageBetMoney = NormalizeBetMoney(player.Money / avgValue, player.Money);
			}

			// Example for Elo 1000: K is 25, a = 400·log10(24) ≈ 552, and p = 10^(9/3 − 4) = 0.1,
			// so the window is 834 to 1138.
			double k = EloLogics.GetK(player.Elo);
			float a = 400 * Mathf.Log10((float)k - 1);
			float p = Mathf.Pow(10, 9 / Mathf.Log10(player.Elo) - 4);

			result.MinElo = Mathf.RoundToInt(player.Elo - p * a * LOWER_ELO_RATIO);
			result.MaxElo = Mathf.RoundToInt(player.Elo + p * a * UPPER_ELO_RATIO);
			result.AverageElo = player.Elo;
			return result;
		}

		/// <summary>
		/// Raises the value to the configured minimum first, then caps it at the player's money;
		/// when the money is below that minimum, the minimum is returned.
		/// </summary>
		private static int NormalizeBetMoney(int betMoney, int playerMoney)
		{
			if(betMoney < Globals.Settings.MinBetMoney)
			{
				return Globals.Settings.MinBetMoney;
			}

			if(betMoney > playerMoney)
			{
				return playerMoney;
			}

			return betMoney;
		}

		private static float NthRoot(float value, float n)
		{
			// r = value ^ (1 / n)
			return Mathf.Pow(value, 1 / n);
		}

		/// <summary>
		/// Example for a bet of 1000: the average money is about 9188, roughly 9 bets; log base
		/// 1.75 of 9 is about 3.93, giving multipliers 5 and 15, so the money window is 5000 to
		/// 15000.
		/// </summary>
		public static MatchingTableRange GetMatchingRange(MatchingTable table)
		{
			MatchingTableRange result = new MatchingTableRange();

			const float RATIO = 0.756962f;

			int avgMoneyIndex = Mathf.RoundToInt(NthRoot(table.BetMoney, RATIO));

			int numberOfMin = Mathf.RoundToInt((float)avgMoneyIndex / table.BetMoney);

			float avgMoneyIndex2 = Mathf.Log(numberOfMin, AVERAGE_GAME_RATIO);
			int minMoneyIndex2 = Mathf.RoundToInt(Mathf.Pow(MIN_GAME_RATIO, avgMoneyIndex2));
			int maxMoneyIndex2 = Mathf.RoundToInt(Mathf.Pow(MAX_GAME_RATIO, avgMoneyIndex2));

			result.AverageMoney = avgMoneyIndex;
			result.MinMoney = Mathf.RoundToInt(minMoneyIndex2 * table.BetMoney);
			result.MaxMoney = Mathf.RoundToInt(maxMoneyIndex2 * table.BetMoney);

			// Same Elo window formula as the player overload, centred on the table's Elo.
			double k = EloLogics.GetK(table.Elo);
			float a = 400 * Mathf.Log10((float)k - 1);
			float p = Mathf.Pow(10, 9 / Mathf.Log10(table.Elo) - 4);

			result.MinElo = Mathf.RoundToInt(table.Elo - p * a * LOWER_ELO_RATIO);
			result.MaxElo = Mathf.RoundToInt(table.Elo + p * a * UPPER_ELO_RATIO);
			result.AverageElo = table.Elo;
			return result;
		}

		/// <summary>
		/// Sorts ascending by score, so the table nearer the player's centre sorts after the
		/// farther one.
		/// </summary>
		public static int CompareTables(MatchingPlayerRange r, MatchingTable t1, MatchingTable t2)
		{
			return Comparer<float>.Default.Compare(ScoreTable(r, t1), ScoreTable(r, t2));
		}

		public static int CompareHotTables(MatchingTable t1, MatchingTable t2)
		{
			return Comparer<float>.Default.Compare(ScoreHotTable(t1), ScoreHotTable(t2));
		}

		public static int ComparePlayers(MatchingTableRange r, MatchingPlayer p1, MatchingPlayer p2)
		{
			return Comparer<float>.Default.Compare(ScorePlayer(r, p1), ScorePlayer(r, p2));
		}

		/// <summary>
		/// BetMoney/5 is integer division. Example: bet 1000 and Elo 1200 give 1.5^log10(200) ≈
		/// 2.54 plus 1.5^3 = 3.375, about 5.92 in total.
		/// </summary>
		public static float ScoreHotTable(MatchingTable t)
		{
			float iM = Mathf.Log10(t.BetMoney / 5);

			float iE = t.Elo / 400f;

			return Mathf.Pow(MIN_GAME_RATIO, iM) + Mathf.Pow(MIN_GAME_RATIO, iE);
		}

		/// <summary>
		/// Each axis distance is divided by the half-width on that side of the centre, so 0 marks
		/// the centre and 1 a window edge on either side.
		/// </summary>
		public static float ScoreTable(MatchingPlayerRange r, MatchingTable t)
		{
			float m = t.BetMoney > r.AverageBetMoney ? ((float)t.BetMoney - r.AverageBetMoney) / (r.MaxBetMoney - r.AverageBetMoney) :
				t.BetMoney < r.AverageBetMoney ? ((float)t.BetMoney - r.AverageBetMoney) / (r.MinBetMoney - r.AverageBetMoney) : 0;

			float e = t.Elo > r.AverageElo ? ((float)t.Elo - r.AverageElo) / (r.MaxElo - r.AverageElo) :
				t.Elo < r.AverageElo ? ((float)t.Elo - r.AverageElo) / (r.MinElo - r.AverageElo) : 0;

			return ScorePercent(m) + ScorePercent(e);
		}

		public static float ScorePlayer(MatchingTableRange r, MatchingPlayer p)
		{
			float m = p.Money > r.AverageMoney ? ((float)p.Money - r.AverageMoney) / (r.MaxMoney - r.AverageMoney) :
				p.Money < r.AverageMoney ? ((float)p.Money - r.AverageMoney) / (r.MinMoney - r.AverageMoney) : 0;

			float e = p.Elo > r.AverageElo ? ((float)p.Elo - r.AverageElo) / (r.MaxElo - r.AverageElo) :
				p.Elo < r.AverageElo ? ((float)p.Elo - r.AverageElo) / (r.MinElo - r.AverageElo) : 0;

			return ScorePercent(m) + ScorePercent(e);
		}

		/// <summary>
		/// Maps a distance d to 1/(log10(d+1)+1): 1 at d = 0, about 0.77 at a window edge where d =
		/// 1.
		/// </summary>
		private static float ScorePercent(float percent)
		{
			return (1f / (Mathf.Log10(percent + 1f) + 1f));
		}
	}

	public class MatchingPlayerRange
	{
		public int MinBetMoney;
		public int MaxBetMoney;
		public int AverageBetMoney;

		public int MinElo;
		public int MaxElo;
		public int AverageElo;
	}

	public class MatchingTableRange
	{
		public int MinMoney;
		public int MaxMoney;
		public int AverageMoney;

		public int MinElo;
		public int MaxElo;
		public int AverageElo;
	}

	public class MatchingTable
	{
		public int BetMoney;
		public int Elo;
	}

	public class MatchingPlayer
	{
		public int Money;
		public int Elo;
	}
}
