// Stand-in for the Kỳ Vương game server: profiles (personal info, the record of play per game from the finished
// matches, the avatars and wands a player owns), editing one's personal info and choosing one's avatar.
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.API;
using Assets.Scripts.API.Enums;
using Assets.Scripts.API.ServerData;

namespace KyVuong.GameServer
{
    public partial class Server
    {
        // The client's default S_itemsinfo, which the settings page leaves as it is: the items below 9 are avatars
        // (2, 3 and 4 are free: every player has them), the others wands
        static readonly byte[] FreeAvatars = { 2, 3, 4 };
        const byte FirstWand = 9;
        // A big win is a win of more than this bet (AchievementLogics' BigWin trophy), a fast win one in less than this time
        const int BigWinBet = 100000;
        static readonly TimeSpan FastWinTime = TimeSpan.FromMinutes(3);

        void ProfileHandlers()
        {
            On(ApiEventTypes.GET_PROFILE_REQUEST, (s, p) =>
            {
                var a = State.Find(p.Read<string>());
                if (a == null)
                {
                    return;
                }
                s.Send(ApiEventTypes.GET_PROFILE_SUCCESS, a.Coins, a.Avatar, a.FullName, a.Gender, a.Email, a.BirthDate,
                    a.HomeTown, a.Status, s.Account.Friends.Contains(a.Name), State.Accounts.Count(m => m.Coins > a.Coins) + 1);
            });

            On(ApiEventTypes.GET_MY_ACHIVEMENT_STATS, (s, p) =>
            {
                var a = State.Find(p.Read<string>());
                if (a == null)
                {
                    return;
                }
                var data = new List<object>();
                foreach (var game in new[] { GameIds.CoTuong, GameIds.CoUp })
                {
                    var r = Played(a, game);
                    var rank = State.Accounts.Count(m => m.Elo(game) > a.Elo(game)) + 1;
                    // no level in these games
                    data.AddRange(new object[] { game, r.Won, r.Won + r.Lost + r.Drawn, r.MoneyEarn, r.BestHand, 0, 0, rank,
                        r.Streak, r.BigWins, r.FastWins, r.ToughWins, a.Elo(game), r.Lost, r.Drawn, rank });
                }
                s.Send(ApiEventTypes.GET_MY_ACHIVEMENT_STATS_SUCCESS, data.ToArray());
            });

            On(ApiEventTypes.GET_OVERVIEW_OTHER_PROFILE, (s, p) =>
            {
                var a = State.Find(p.Read<string>());
                if (a == null)
                {
                    return;
                }
                var r = Played(a, null);
                s.Send(ApiEventTypes.GET_OTHER_PROFILE_SUCCESS, a.Avatar, a.Coins, 0, r.Won, r.Lost,
                    State.Accounts.Count(m => m.Coins > a.Coins) + 1, r.Streak, r.BigWins, r.FastWins);
            });

            On(ApiEventTypes.GET_MY_ITEMS_REQUEST, (s, p) =>
            {
                var a = State.Find(p.Read<string>());
                var type = p.Read<PlayerItemsData.PlayerItemsDataType>();
                if (a == null)
                {
                    return;
                }
                var avatars = type == PlayerItemsData.PlayerItemsDataType.Avatar;
                var items = a.Items.Where(m => m.Value > DateTime.Now && (m.Key < FirstWand) == avatars).ToList();
                if (avatars)
                {
                    items.InsertRange(0, FreeAvatars.Where(m => !a.Items.ContainsKey(m)).Select(m => new KeyValuePair<int, DateTime>(m, DateTime.MaxValue)));
                }
                var data = new List<object> { type };
                foreach (var item in items)
                {
                    // the time left in milliseconds; -1: never runs out
                    data.AddRange(new object[] { (byte)item.Key, item.Value == DateTime.MaxValue ? -1L : (long)(item.Value - DateTime.Now).TotalMilliseconds });
                }
                s.Send(ApiEventTypes.GET_MY_ITEMS_RESULT, data.ToArray());
            });

            On(ApiEventTypes.UPDATE_PROFILE_REQUEST, (s, p) =>
            {
                var a = s.Account;
                a.FullName = p.Read<string>();
                a.Gender = p.Read<Genders>();
                a.Email = p.Read<string>();
                a.BirthDate = p.Read<DateTime>();
                a.HomeTown = p.Read<string>();
                a.Status = p.Read<string>();
                s.Send(ApiEventTypes.UPDATE_PROFILE_SUCCESS);
            });

            On(ApiEventTypes.SELECT_AVATAR_REQUEST, (s, p) =>
            {
                s.Account.Avatar = p.Read<byte>();
                s.Send(ApiEventTypes.SELECT_AVATAR_SUCCESS);
            });
        }

        /// <summary>
        /// A player's record of play in a game (both games when null), from the finished matches.
        /// </summary>
        class Record
        {
            public int Won, Lost, Drawn, MoneyEarn, BestHand, BigWins, FastWins, ToughWins;
            /// <summary>The most wins in a row.</summary>
            public int Streak;
        }

        Record Played(Account a, GameIds? game)
        {
            var record = new Record();
            var run = 0;
            foreach (var m in State.Results.Where(m => (game == null || m.Game == game) && (m.Winner == a.Name || m.Loser == a.Name)).OrderBy(m => m.Date))
            {
                var won = !m.Draw && m.Winner == a.Name;
                record.Won += won ? 1 : 0;
                record.Lost += !m.Draw && !won ? 1 : 0;
                record.Drawn += m.Draw ? 1 : 0;
                record.MoneyEarn += m.Draw ? 0 : won ? m.BetMoney : -m.BetMoney;
                record.BestHand = won ? Math.Max(record.BestHand, m.BetMoney) : record.BestHand;
                record.BigWins += won && m.BetMoney > BigWinBet ? 1 : 0;
                record.FastWins += won && m.Played < FastWinTime ? 1 : 0;
                record.ToughWins += won && m.LoserElo > m.WinnerElo ? 1 : 0;
                run = won ? run + 1 : 0;
                record.Streak = Math.Max(record.Streak, run);
            }
            return record;
        }
    }
}
