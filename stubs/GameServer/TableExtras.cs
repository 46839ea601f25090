// Stand-in for the Kỳ Vương game server: the rest of what is done at a table: the owner kicking a player out, the
// table's chat and a player's ban on the observers' comments, and the gold chest that pays for the time played. The
// wands these ask for are items of the shop (Shop.cs) that the account owns.
using System;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.API;
using Assets.Scripts.API.Enums;

namespace KyVuong.GameServer
{
    public partial class Server
    {
        static readonly Globals.GameResource.KnownItems Wands = new Globals.GameResource.KnownItems();

        /// <summary>The gold chests of a day, in turn: the play each asks for after the one before, and what it pays.</summary>
        static readonly TimeSpan[] ChestTimes = { TimeSpan.FromMinutes(2), TimeSpan.FromMinutes(5), TimeSpan.FromMinutes(10) };
        static readonly int[] ChestRewards = { 200, 500, 1000 };

        void TableHandlers()
        {
            // The owner kicks a player out before the match; a player who owns the anti-kick wand stays, and both are told
            On(ApiEventTypes.KICK_PLAER_REQUEST, (s, p) =>
            {
                var position = p.Read<byte>();
                var table = s.Account.Table;
                var guest = table != null ? table.Guests.FirstOrDefault(m => m.Position == position) : null;
                if (guest == null || table.Match != null || table.Find(s.Account) != table.Owner || guest.Account == s.Account)
                {
                    return;
                }
                if (Owns(guest.Account, Wands.PREVENT_KICK_WAND))
                {
                    s.Send(ApiEventTypes.GAME_TABLE_KICK_PLAYER_CANCELLED);
                    Push(guest.Account, ApiEventTypes.PROTECTED_FROM_UNKICKABLE_WAND);
                    return;
                }
                Stand(guest.Account);
                Push(guest.Account, ApiEventTypes.PLAYER_KICKED, LeaveTableReasons.OwnerKick);
            });

            // What is said at the table reaches everyone there; an observer comments on a match only with the chat wand,
            // and not once a player has forbidden it
            On(ApiEventTypes.GAME_CHAT_REQUEST, (s, p) =>
            {
                var message = p.Read<string>();
                var table = s.Account.Table;
                var guest = table != null ? table.Find(s.Account) : null;
                if (guest == null || (guest.IsObserver && table.Match != null && !table.Match.AllowObserverChat))
                {
                    return;
                }
                if (guest.IsObserver && table.Match != null && !Owns(s.Account, Wands.ALLOW_OBSERVER_CHAT_WAND))
                {
                    s.Send(ApiEventTypes.CHAT_OBSERVER_STATUS_LACKWAND_REQUEST);
                    return;
                }
                Tell(s, table, ApiEventTypes.TABLE_CHAT_RETURN, guest.Position, message);
            });

            // A player forbids the observers' comments on the match, with the forbid wand
            On(ApiEventTypes.CHAT_OBSERVER_STATUS_FORBID_REQUEST, (s, p) =>
            {
                var table = s.Account.Table;
                var guest = table != null && table.Match != null ? table.Find(s.Account) : null;
                if (guest == null || guest.IsObserver)
                {
                    return;
                }
                if (!Owns(s.Account, Wands.FORBID_OBSERVER_CHAT_WAND))
                {
                    s.Send(ApiEventTypes.CHAT_OBSERVER_STATUS_LACKWAND_REQUEST);
                    return;
                }
                table.Match.AllowObserverChat = false;
                Tell(s, table, ApiEventTypes.PLAYER_CHAT_FORBID, guest.Position);
            });

            On(ApiEventTypes.GET_GOLD_BOX_REMAIN_TIME_REQUEST, (s, p) =>
                s.Send(ApiEventTypes.GET_GOLD_BOX_REMAIN_TIME_RETURN, ChestRemain(s.Account)));

            // A chest that is due pays into the account; else the reply is the play it still asks for, in seconds, negative
            On(ApiEventTypes.GET_GOLD_BOX_REWARD_REQUEST, (s, p) =>
            {
                var account = s.Account;
                var remain = ChestRemain(account);
                if (remain < TimeSpan.Zero)
                {
                    s.Send(ApiEventTypes.GET_GOLD_BOX_REMAIN_TIME_RETURN, remain);
                    return;
                }
                if (remain > TimeSpan.Zero)
                {
                    s.Send(ApiEventTypes.GET_GOLD_BOX_REWARD_REQUEST, -(int)remain.TotalSeconds);
                    return;
                }
                var reward = ChestRewards[ChestsTaken(account)];
                account.ChestsTaken = ChestsTaken(account) + 1;
                account.ChestDay = DateTime.Today;
                account.Coins += reward;
                s.Send(ApiEventTypes.GET_GOLD_BOX_REWARD_REQUEST, reward);
            });
        }

        /// <summary>
        /// The play the player's next gold chest still asks for, in whole seconds, from the day's finished matches and the
        /// one being played; negative when the day's chests are all taken.
        /// </summary>
        TimeSpan ChestRemain(Account account)
        {
            var taken = ChestsTaken(account);
            if (taken >= ChestTimes.Length)
            {
                return TimeSpan.FromSeconds(-1);
            }
            var played = State.Results.Where(m => m.Date.Date == DateTime.Today && (m.Winner == account.Name || m.Loser == account.Name))
                .Aggregate(TimeSpan.Zero, (sum, m) => sum + m.Played);
            var match = account.Table != null ? account.Table.Match : null;
            if (match != null && (match.First.Account == account || match.Second.Account == account))
            {
                played += PlayTime(match, account.Table.Room);
            }
            var due = ChestTimes.Take(taken + 1).Aggregate(TimeSpan.Zero, (sum, m) => sum + m);
            return TimeSpan.FromSeconds(Math.Ceiling(Math.Max(0, (due - played).TotalSeconds)));
        }

        static int ChestsTaken(Account account)
        {
            return account.ChestDay == DateTime.Today ? account.ChestsTaken : 0;
        }

        /// <summary>
        /// How long the match has been played: both players' time spent, and the move being thought over.
        /// </summary>
        static TimeSpan PlayTime(Match match, Room room)
        {
            return room.GameTime + room.GameTime - match.Remain[0] - match.Remain[1] + (DateTime.Now - match.MoveStarted);
        }
    }
}
