/*
 * Pins the thresholds of the pure rank, star, Elo and trophy rules, each case called straight on
 * the static logic classes with no client or server involved.
 */
using Assets.Scripts.API.Logics;
using Xunit;
using EloRanks = Assets.Scripts.API.Logics.EloLogics.EloRanks;
using TrophyLevels = Assets.Scripts.API.Logics.AchievementLogics.TrophyLevels;

namespace KyVuong.Tests
{
    public class LogicsTests
    {
        /// <summary>
        /// Each rank is checked at its lowest rating, and Beginner one point below Amateur, so 1199
        /// gives Beginner and 1200 already gives Amateur.
        /// </summary>
        [Theory]
        [InlineData(1199, EloRanks.Beginner)]
        [InlineData(1200, EloRanks.Amateur)]
        [InlineData(1600, EloRanks.Pro)]
        [InlineData(2000, EloRanks.Master)]
        [InlineData(2400, EloRanks.GrandMaster)]
        public void EloRankStartsAtEachThreshold(int elo, EloRanks rank)
        {
            Assert.Equal(rank, EloLogics.GetEloRank(elo));
        }

        /// <summary>
        /// Stars count the thresholds passed: 999 gives none, 1000 gives one, and every later
        /// threshold (1200, 1600, 2000, 2400) adds one more.
        /// </summary>
        [Theory]
        [InlineData(999, 0f)]
        [InlineData(1000, 1f)]
        [InlineData(1200, 2f)]
        [InlineData(1600, 3f)]
        [InlineData(2000, 4f)]
        [InlineData(2400, 5f)]
        public void RankStarsStepAtEachThreshold(int elo, float stars)
        {
            Assert.Equal(stars, EloLogics.GetRankStar(elo));
        }

        /// <summary>
        /// CalculateElos rewrites the array in place, and winner is an index into it. With equal
        /// ratings the expected score is one half, so these rows pin a gain and loss of 12 at 1000
        /// and 10 at 1600.
        /// </summary>
        [Theory]
        [InlineData(1000, 1000, 0, 1012, 988)]
        [InlineData(1600, 1600, 1, 1590, 1610)]
        public void WinnerTakesHalfOfK(int elo1, int elo2, int winner, int new1, int new2)
        {
            var elos = new[] { elo1, elo2 };
            EloLogics.CalculateElos(elos, winner);
            Assert.Equal(new[] { new1, new2 }, elos);
        }

        /// <summary>
        /// Points 4 and 5 sit on either side of Beginner, and 99 and 100 on either side of
        /// Professional.
        /// </summary>
        [Theory]
        [InlineData(4, TrophyLevels.None)]
        [InlineData(5, TrophyLevels.Beginner)]
        [InlineData(99, TrophyLevels.Amateur)]
        [InlineData(100, TrophyLevels.Professional)]
        [InlineData(500, TrophyLevels.Expert)]
        [InlineData(10000, TrophyLevels.Super)]
        public void TrophyLevelStartsAtItsMinimumCount(int points, TrophyLevels level)
        {
            Assert.Equal(level, AchievementLogics.GetLevel(points));
        }

        /// <summary>
        /// Expert steps up to Super, and Super returns itself.
        /// </summary>
        [Fact]
        public void NextTrophyLevelStopsAtTheTop()
        {
            Assert.Equal(TrophyLevels.Super, AchievementLogics.GetNextLevel(TrophyLevels.Expert));
            Assert.Equal(TrophyLevels.Super, AchievementLogics.GetNextLevel(TrophyLevels.Super));
        }
    }
}
