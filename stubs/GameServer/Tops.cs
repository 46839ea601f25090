// Stand-in for the Kỳ Vương game server: the leaderboards, worked out from the accounts and the finished matches
// (State.Results): the richest (coins), the most active (matches played), the best at Cờ Tướng and at Cờ Úp (Elo).
// Each board leads with the totals, or shows who rises: what the last week's matches changed (coins won or lost,
// matches played, Elo gained or lost).
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.API;
using Assets.Scripts.API.Enums;
using Assets.Scripts.API.Logics;
using Assets.Scripts.API.ServerData;

namespace KyVuong.GameServer
{
    public partial class Server
    {
        /// <summary>How many players a board lists, and the days its rising view looks back.</summary>
        const int TopSize = 50;
        const int RisingDays = 7;

        void TopHandlers()
        {
            On(ApiEventTypes.GET_TOP_PLAYER_REQUEST, (s, p) =>
            {
                var category = p.Read<TopPlayersData.TopCategory>();
                var rising = p.Read<TopPlayersData.TopType>() == TopPlayersData.TopType.DANG_LEN;
                var game = category == TopPlayersData.TopCategory.CO_UP ? GameIds.CoUp : GameIds.CoTuong;
                var elo = category == TopPlayersData.TopCategory.CO_TUONG || category == TopPlayersData.TopCategory.CO_UP;
                var since = rising ? DateTime.Now.AddDays(-RisingDays) : DateTime.MinValue;
                // the matches the board counts: those of its game, in the view's days
                var results = State.Results.Where(m => m.Date >= since && (!elo || m.Game == game)).ToList();
                var elosBefore = Elos(game, since);
                var elosNow = Elos(game, DateTime.MaxValue);

                Func<Account, int> total = a => category == TopPlayersData.TopCategory.DAI_GIA ? a.Coins
                    : category == TopPlayersData.TopCategory.NHIET_TINH ? State.Results.Count(m => Plays(m, a.Name))
                    : a.Elo(game);
                Func<Account, int> rise = a => category == TopPlayersData.TopCategory.DAI_GIA ? results.Sum(m => Won(m, a.Name))
                    : category == TopPlayersData.TopCategory.NHIET_TINH ? results.Count(m => Plays(m, a.Name))
                    : EloOf(elosNow, a.Name) - EloOf(elosBefore, a.Name);

                // ranked: everyone by coins, else those who played a match the board counts
                var board = State.Accounts
                    .Where(a => (category == TopPlayersData.TopCategory.DAI_GIA && !rising) || results.Any(m => Plays(m, a.Name)))
                    .OrderByDescending(a => rising ? rise(a) : total(a))
                    .Take(TopSize)
                    .ToList();

                var me = s.Account;
                var data = new List<object> { me.Avatar, me.Coins, board.IndexOf(me), total(me) };
                if (rising)
                {
                    data.Add(rise(me));
                }
                foreach (var a in board)
                {
                    data.AddRange(new object[] { a.Name, a.Avatar, a.Coins, me.Friends.Contains(a.Name), total(a) });
                    if (rising)
                    {
                        data.Add(rise(a));
                    }
                }
                s.Send(ApiEventTypes.GET_TOP_PLAYER_RESULT, data.ToArray());
            });
        }

        static bool Plays(Result result, string name)
        {
            return result.Winner == name || result.Loser == name;
        }

        /// <summary>
        /// The coins the player won (or lost) in the match.
        /// </summary>
        static int Won(Result result, string name)
        {
            return result.Draw ? 0 : result.Winner == name ? result.BetMoney : result.Loser == name ? -result.BetMoney : 0;
        }

        /// <summary>
        /// Each player's Elo in the game after its matches before the date: from the default Elo, moved by each match
        /// as the project's EloLogics moves it.
        /// </summary>
        Dictionary<string, int> Elos(GameIds game, DateTime before)
        {
            var elos = new Dictionary<string, int>();
            foreach (var result in State.Results.Where(m => m.Game == game && m.Date < before))
            {
                var pair = new[] { EloOf(elos, result.Winner), EloOf(elos, result.Loser) };
                EloLogics.CalculateElos(pair, result.Draw ? -1 : 0);
                elos[result.Winner] = pair[0];
                elos[result.Loser] = pair[1];
            }
            return elos;
        }

        static int EloOf(Dictionary<string, int> elos, string name)
        {
            int elo;
            return elos.TryGetValue(name, out elo) ? elo : ServerConstants.DEFAULT_ELO;
        }
    }
}
