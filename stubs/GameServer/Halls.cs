// Stand-in for the Kỳ Vương game server: the rooms, one for each game and speed, their halls and tables:
// the lists of tables and their updates, making, finding and joining a table, leaving it, invitations and challenges.
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.API;
using Assets.Scripts.API.Enums;
using Assets.Scripts.API.Logics;
using Assets.Scripts.GameLogic.Xiangqi;
using RevengeStatus = Assets.Scripts.API.ServerData.RevengeGameData.RevengeStatus;

namespace KyVuong.GameServer
{
    public partial class Server
    {
        /// <summary>The bets a table can be set to (the smallest is the client's minimum bet).</summary>
        static readonly int[] BetOptions = { ServerConstants.MIN_BET_MONEY, 100, 200, 500, 1000, 2000, 5000, 10000, 20000, 50000 };

        void HallHandlers()
        {
            On(ApiEventTypes.JOIN_GAME_QUICK_REQUEST, (s, p) =>
            {
                var game = p.Read<GameIds>();
                var mode = p.Read<GameModes>();
                s.Account.Room = State.Rooms.First(m => m.Game == game && m.Mode == mode);
                s.Send(ApiEventTypes.JOIN_ROOM_SUCCESS, s.Account.Room.Game, s.Account.Room.Id);
            });

            On(ApiEventTypes.GET_WAITING_TABLE_LIST_REQUEST, (s, p) =>
                s.Send(ApiEventTypes.GET_WAITING_TABLE_LIST_REQUEST, s.Account.Room.Tables.SelectMany(TableData).ToArray()));
            On(ApiEventTypes.GET_HOT_TABLE_LIST_REQUEST, (s, p) =>
                s.Send(ApiEventTypes.GET_HOT_TABLE_LIST_REQUEST, s.Account.Room.Tables.Where(m => m.Players.Count == 2).SelectMany(TableData).ToArray()));

            On(ApiEventTypes.GET_BET_MONEY_OPTIONS_REQUEST, (s, p) =>
                s.Send(ApiEventTypes.GET_BET_MONEY_OPTIONS_REQUEST, Affordable(s.Account).ToArray()));

            On(ApiEventTypes.CREATE_TABLE_QUICK_REQUEST, (s, p) =>
            {
                var bet = p.Read<int>();
                var coLat = p.Read<bool>();
                if (bet == 0)
                {
                    bet = BetOptions[0];
                }
                if (s.Account.Coins < bet)
                {
                    s.Send(ApiEventTypes.CREATE_TABLE_QUICK_FAILURE);
                    return;
                }
                var table = NewTable(s.Account.Room, bet, coLat ? CoUpRules.CoLat : CoUpRules.KhongLat);
                Sit(table, s.Account);
                s.Send(ApiEventTypes.CREATE_TABLE_QUICK_REQUEST, table.Room.Id, table.Id);
            });

            On(ApiEventTypes.JOIN_TABLE, (s, p) =>
            {
                var tableId = p.Read<int>();
                var table = s.Account.Room != null ? s.Account.Room.Tables.FirstOrDefault(m => m.Id == tableId) : null;
                if (table == null || s.Account.Coins < table.BetMoney)
                {
                    s.Send(ApiEventTypes.JOIN_TABLE_FAILURE, (byte)(table == null ? 0 : 1));
                    return;
                }
                Sit(table, s.Account);
                SendJoined(s, table);
            });

            // Play now: a waiting table of the room that has a free seat and a bet the player can afford
            On(ApiEventTypes.AUTO_FIND_TABLE_REQUEST, (s, p) =>
            {
                var table = s.Account.Room.Tables.FirstOrDefault(m => !m.IsPlaying && m.Players.Count == 1 && m.BetMoney <= s.Account.Coins);
                if (table == null)
                {
                    s.Send(ApiEventTypes.AUTO_FIND_TABLE_FAILURE);
                    return;
                }
                Sit(table, s.Account);
                SendJoined(s, table);
            });

            On(ApiEventTypes.GET_GAME_TABLE_INFO, (s, p) =>
            {
                var table = s.Account.Table;
                if (table == null)
                {
                    s.Send(ApiEventTypes.LEAVE_ROOM_SUCCESS);
                    return;
                }
                SendTableInfo(s, table);
                s.Send(ApiEventTypes.GET_GOLD_BOX_REMAIN_TIME_RETURN, ChestRemain(s.Account));
            });

            // Leaving during the match loses it, once the player has agreed to
            On(ApiEventTypes.LEAVE_TABLE, (s, p) =>
            {
                var surrender = p.Read<bool>();
                var table = s.Account.Table;
                var match = table != null ? table.Match : null;
                var guest = match != null ? table.Find(s.Account) : null;
                if (guest != null && (guest == match.First || guest == match.Second))
                {
                    if (!surrender)
                    {
                        s.Send(ApiEventTypes.LEAVE_GAME_FAILURE);
                        return;
                    }
                    Tell(s, table, ApiEventTypes.INFOR_RETURN, MoveStateCodes.DAU_HANG, guest.Position);
                    Finish(s, table, match.Other(guest), FinishGameTypes.WinBySurrender);
                }
                Stand(s.Account);
                s.Send(ApiEventTypes.LEAVE_GAME_RETURN, LeaveTableReasons.PlayerLeaveGame);
            });

            // The owner invites players of the room to its table
            On(ApiEventTypes.INVITE_PLAYER_REQUEST, (s, p) => Invite(s.Account, p.Read<string>()));
            On(ApiEventTypes.INVITE_PLAYER_LIST_REQUEST, (s, p) =>
            {
                while (p.HasMoreData)
                {
                    Invite(s.Account, p.Read<string>());
                }
            });

            // The invite dialog's lists: the players looking for a table in the room, and the player's friends among them
            On(ApiEventTypes.GET_QUICK_JOIN_PLAYERS_REQUEST, (s, p) =>
                s.Send(ApiEventTypes.GET_QUICK_JOIN_PLAYERS_RESULT, Looking(s.Account).SelectMany(PlayerData).ToArray()));
            On(ApiEventTypes.GET_FRIEND_TO_INVITE_REQUEST, (s, p) =>
                s.Send(ApiEventTypes.GET_FRIEND_TO_INVITE_RESULT, Looking(s.Account).Where(m => s.Account.Friends.Contains(m.Name)).SelectMany(PlayerData).ToArray()));

            // A friend's table: the player joins it, or learns whether the friend is online and at a table
            On(ApiEventTypes.JOIN_TABLE_BY_FRIEND, (s, p) =>
            {
                var friend = State.Find(p.Read<string>());
                var online = friend != null && Online(friend.Name) != null;
                var table = online ? friend.Table : null;
                if (table == null || s.Account.Coins < table.BetMoney)
                {
                    s.Send(ApiEventTypes.JOIN_TABLE_BY_FRIEND_FAILURE, online, online && friend.Room != null ? friend.Room.Game : GameIds.None, table != null);
                    return;
                }
                Sit(table, s.Account);
                SendJoined(s, table);
            });

            // Revenge: the player's recent lost matches in this game, with where each winner is now
            On(ApiEventTypes.GET_REVENGE_LIST_REQUEST, (s, p) =>
            {
                var room = s.Account.Room;
                var data = new List<object>();
                foreach (var result in State.Results.Where(m => !m.Draw && m.Game == room.Game && m.Loser == s.Account.Name).Reverse().Take(10))
                {
                    var winner = State.Find(result.Winner);
                    var online = Online(winner.Name) != null;
                    var status = !online ? RevengeStatus.Offline : winner.Room == room ? RevengeStatus.InSameRoom : RevengeStatus.NotInSameRoom;
                    data.AddRange(new object[] { winner.Avatar, winner.Name, winner.Elo(room.Game), winner.Coins, result.BetMoney, status,
                        status == RevengeStatus.InSameRoom && winner.Table != null ? winner.Table.Id : -1 });
                }
                s.Send(ApiEventTypes.GET_REVENGE_LIST_REQUEST, data.ToArray());
            });

            On(ApiEventTypes.SEND_CHALLENGE_REQUEST, (s, p) =>
            {
                var name = p.Read<string>();
                var bet = p.Read<int>();
                var target = Waiting(s, name);
                if (target != null)
                {
                    Push(target.Account, ApiEventTypes.ROOM_CHALLENGE_TABLE, s.Account.Name, bet, s.Account.Elo(s.Account.Room.Game));
                }
            });
            On(ApiEventTypes.REJECT_CHALLENGE_REQUEST, (s, p) =>
            {
                var challenger = State.Find(p.Read<string>());
                if (challenger != null)
                {
                    Push(challenger, ApiEventTypes.CHALLENGE_REJECT, s.Account.Name);
                }
            });
            // Accepting a challenge makes the challenger's table with its bet, and both sit at it
            On(ApiEventTypes.ACCEPT_CHALLENGE_REQUEST, (s, p) =>
            {
                var name = p.Read<string>();
                var bet = p.Read<int>();
                var challenger = Waiting(s, name);
                if (challenger == null)
                {
                    return;
                }
                var table = NewTable(s.Account.Room, bet, CoUpRules.KhongLat);
                Sit(table, challenger.Account);
                Sit(table, s.Account);
                Push(challenger.Account, ApiEventTypes.CREATE_TABLE_SUCCESS, table.Room.Id, table.Id);
                s.Send(ApiEventTypes.CREATE_TABLE_SUCCESS, table.Room.Id, table.Id);
            });

            On(ApiEventTypes.LEAVE_ROOM_REQUEST, (s, p) =>
            {
                s.Account.Room = null;
                s.Send(ApiEventTypes.LEAVE_ROOM_SUCCESS);
            });
            On(ApiEventTypes.LEAVE_GAME_REQUEST, (s, p) => s.Send(ApiEventTypes.LEAVE_GAME_SUCCESS));
        }

        /// <summary>The bets the player can afford.</summary>
        static IEnumerable<object> Affordable(Account account)
        {
            return BetOptions.Where(m => m <= account.Coins).Cast<object>();
        }

        Table NewTable(Room room, int bet, CoUpRules rule)
        {
            var table = new Table { Id = ++State.LastTableId, Room = room, BetMoney = bet, Rule = rule };
            room.Tables.Add(table);
            return table;
        }

        /// <summary>
        /// Puts the player at the table: in the free seat, or, when both are taken, among those who watch.
        /// The others at the table and the room's hall are told.
        /// </summary>
        void Sit(Table table, Account account)
        {
            Stand(account);
            var guest = new Guest
            {
                Account = account,
                Position = (byte)Enumerable.Range(0, 256).First(i => table.Guests.All(m => m.Position != i)),
                IsObserver = table.Players.Count == 2,
                Status = table.Owner == null ? PlayerGameStatus.TableOwner : PlayerGameStatus.NotReady
            };
            Tell(null, table, ApiEventTypes.TABLE_JOIN_PUSH, GuestData(guest, table));
            table.Guests.Add(guest);
            account.Room = table.Room;
            account.Table = table;
            TableChanged(table);
        }

        /// <summary>
        /// Takes the player from its table, if any: the others are told; when the owner goes, the other player owns the table,
        /// and a table without players is closed.
        /// </summary>
        void Stand(Account account)
        {
            var table = account.Table;
            if (table == null)
            {
                return;
            }
            var guest = table.Find(account);
            table.Guests.Remove(guest);
            account.Table = null;
            Tell(null, table, ApiEventTypes.TABLE_LEAVE_PUSH, guest.Position);
            var heir = table.Players.FirstOrDefault();
            if (guest.Status == PlayerGameStatus.TableOwner && heir != null)
            {
                heir.Status = PlayerGameStatus.TableOwner;
                Tell(null, table, ApiEventTypes.PLAYER_STATUS_RETURN, heir.Position, heir.Status);
            }
            if (heir == null)
            {
                table.Room.Tables.Remove(table);
            }
            TableChanged(table);
        }

        /// <summary>
        /// Tells the players in the room's hall (in the room, at no table) of the table as it is now.
        /// </summary>
        void TableChanged(Table table)
        {
            var open = table.Room.Tables.Contains(table);
            foreach (var session in Sessions.Where(m => m.Account != null && m.Account.Room == table.Room && m.Account.Table == null).ToList())
            {
                Push(session.Account, ApiEventTypes.WAITING_TABLE_UPDATED, open ? TableData(table) : new object[] { table.Id });
                Push(session.Account, ApiEventTypes.HOT_TABLE_UPDATED, open && table.Players.Count == 2 ? TableData(table) : new object[] { table.Id });
            }
        }

        static object[] TableData(Table table)
        {
            var players = table.Players;
            Func<int, int> elo = i => i < players.Count ? players[i].Account.Elo(table.Room.Game) : 0;
            return new object[] { table.Id, table.BetMoney, elo(0), elo(1), table.IsPlaying };
        }

        /// <summary>
        /// The players in the hall of the account's room: logged in, at no table.
        /// </summary>
        IEnumerable<Account> Looking(Account account)
        {
            return Sessions.Select(m => m.Account).Where(m => m != null && m != account && m.Room == account.Room && m.Table == null).ToList();
        }

        object[] PlayerData(Account account)
        {
            return new object[] { account.Coins, account.Name, account.Avatar, account.Elo(account.Room.Game) };
        }

        static object[] GuestData(Guest guest, Table table)
        {
            var account = guest.Account;
            return new object[] { account.Name, guest.Position, guest.Status, account.Coins, account.Avatar, 0, false, account.Elo(table.Room.Game), guest.IsObserver };
        }

        void SendJoined(Session s, Table table)
        {
            s.Send(ApiEventTypes.JOIN_TABLE_SUCCESS, table.Room.Game, table.Room.Id, table.Id, table.Room.Mode);
        }

        /// <summary>
        /// The table as the one who enters it sees it: the bets it may choose, who is there, then the match's state: none
        /// (the table is being set up), or the clocks, whose turn it is, the last move and every piece.
        /// </summary>
        void SendTableInfo(Session s, Table table)
        {
            var options = Affordable(s.Account).ToList();
            s.Send(ApiEventTypes.BET_MONEY_OPTIONS, new object[] { (byte)options.Count }.Concat(options).ToArray());
            s.Send(ApiEventTypes.GET_TABLE_INFO_RETURN, new object[] { table.BetMoney }.Concat(table.Guests.SelectMany(m => GuestData(m, table))).ToArray());
            var room = table.Room;
            var match = table.Match;
            if (match == null)
            {
                s.Send(ApiEventTypes.TABLE_SYNC_RETURN, (byte)0, room.GameTime, room.MoveTime, table.Rule);
                return;
            }
            var coUp = room.Game == GameIds.CoUp;
            var spent = DateTime.Now - match.MoveStarted;
            var data = new List<object> { GameStatus.Playing, room.GameTime, room.MoveTime };
            if (coUp)
            {
                data.Add(table.Rule);
            }
            data.AddRange(new object[]
            {
                match.First.Position, match.Second.Position, room.MoveTime - spent,
                match.Remain[0] - (match.Active == match.First ? spent : TimeSpan.Zero),
                match.Remain[1] - (match.Active == match.Second ? spent : TimeSpan.Zero),
                match.Active.Position, match.LastFrom, match.LastTo, match.AllowObserverChat
            });
            var onBoard = match.Board.GetBoardPieces().ToList();
            var dead = match.Board.GetDeadPieces(PieceColors.Red).Concat(match.Board.GetDeadPieces(PieceColors.Black)).ToList();
            for (byte i = 0; i < 32; i++)
            {
                var cell = onBoard.FirstOrDefault(m => m.Piece.Index == i);
                var piece = cell != null ? cell.Piece : dead.First(m => m.Index == i);
                data.AddRange(new object[] { (byte)(cell != null ? cell.Position.Col : 0), (byte)(cell != null ? Board.ReverseRow(cell.Position.Row) : 0), cell == null });
                if (coUp)
                {
                    data.AddRange(new object[] { piece.Revealed, (byte)(piece.Revealed ? match.Ranks[i] : piece.PosRank) });
                }
            }
            s.Send(ApiEventTypes.TABLE_SYNC_RETURN, data.ToArray());
        }

        void Invite(Account owner, string name)
        {
            var table = owner.Table;
            var invited = State.Find(name);
            if (table != null && invited != null)
            {
                Push(invited, ApiEventTypes.REQUEST_INVITE_JOIN_TABLE, table.Room.Id, table.Id, table.BetMoney, owner.Name, owner.Elo(table.Room.Game), false);
            }
        }

        /// <summary>
        /// The session of the named player when it waits in the same room's hall; else the challenge's failure is sent.
        /// </summary>
        Session Waiting(Session s, string name)
        {
            var other = Online(name);
            if (other == null)
            {
                s.Send(ApiEventTypes.SEND_CHALLENGE_FAILURE, ChallengeFailureCodes.PLAYER_NOT_EXIST);
                return null;
            }
            if (other.Account.Room != s.Account.Room || other.Account.Table != null)
            {
                s.Send(ApiEventTypes.SEND_CHALLENGE_FAILURE, ChallengeFailureCodes.NOT_WAITING_IN_SAME_ROOM);
                return null;
            }
            return other;
        }
    }
}
