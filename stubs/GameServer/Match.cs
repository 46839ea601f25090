// Stand-in for the Kỳ Vương game server: the match at a table. Its setting up (seats, bet, Cờ Úp rule, ready), its
// start (who moves first; in Cờ Úp the hidden pieces dealt at random), each move checked with the project's own Board
// and relayed to everyone at the table, check and mate, draw offers, surrender, the clocks, and the result with the
// money and Elo changes of the project's own EloLogics, applied to both accounts and recorded.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Assets.Scripts.API;
using Assets.Scripts.API.Enums;
using Assets.Scripts.API.Logics;
using Assets.Scripts.API.ServerData;
using Assets.Scripts.GameLogic.Xiangqi;

namespace KyVuong.GameServer
{
    /// <summary>
    /// A match being played at a table. First plays Red, at the bottom of the board, and moves first.
    /// </summary>
    public class Match
    {
        public byte Id;
        public Board Board;
        /// <summary>The real rank of each piece, by its index (in Cờ Úp dealt at random, hidden until the piece is revealed).</summary>
        public readonly PieceRanks[] Ranks = new PieceRanks[32];
        public Guest First;
        public Guest Second;
        public Guest Active;
        /// <summary>What is left of each player's time for the match: First's, then Second's.</summary>
        public readonly TimeSpan[] Remain = new TimeSpan[2];
        public DateTime MoveStarted;
        public Guest DrawOfferedBy;
        /// <summary>The last move, each square packed as row * 9 + col in the server's rows; -1 before the first.</summary>
        public sbyte LastFrom = -1;
        public sbyte LastTo = -1;
        public bool AllowObserverChat = true;
        /// <summary>The positions seen so far, to refuse a move that repeats one a third time.</summary>
        public readonly List<string> Positions = new List<string>();

        public int Index(Guest guest)
        {
            return guest == First ? 0 : 1;
        }

        public Guest Other(Guest guest)
        {
            return guest == First ? Second : First;
        }
    }

    public partial class Server
    {
        static readonly Random Dealer = new Random();
        /// <summary>How long the client tries to reconnect: the client's default of S_reconnecttime, which the settings page
        /// leaves as it is.</summary>
        static readonly TimeSpan ReconnectTime = TimeSpan.FromSeconds(10);
        Timer clock;

        void MatchHandlers()
        {
            // An observer sits down in a free seat, a player stands up to watch
            On(ApiEventTypes.GAME_GAME_CHANGE_OBSERVER_SUCCESS, (s, p) =>
            {
                var observer = p.Read<bool>();
                var table = s.Account.Table;
                var guest = table.Find(s.Account);
                if (table.Match != null || guest.IsObserver == observer
                    || (!observer && (table.Players.Count == 2 || (table.Players.Count > 0 && s.Account.Coins < table.BetMoney))))
                {
                    return;
                }
                var wasOwner = guest.Status == PlayerGameStatus.TableOwner;
                guest.IsObserver = observer;
                guest.Status = !observer && table.Owner == null ? PlayerGameStatus.TableOwner : PlayerGameStatus.NotReady;
                Tell(s, table, ApiEventTypes.UPDATE_OBSERVER_STATUS, guest.Position, observer);
                var owner = guest.Status == PlayerGameStatus.TableOwner ? guest : wasOwner ? table.Players.FirstOrDefault() : null;
                if (owner != null)
                {
                    owner.Status = PlayerGameStatus.TableOwner;
                    Tell(s, table, ApiEventTypes.PLAYER_STATUS_RETURN, owner.Position, owner.Status);
                }
                TableChanged(table);
            });

            // The challenger is ready for the owner's bet
            On(ApiEventTypes.GAME_PLAYER_CHANGE_STATUS_REQUEST, (s, p) =>
            {
                p.Read<PlayerGameStatus>();
                var table = s.Account.Table;
                var guest = table.Find(s.Account);
                if (table.Match != null || guest.IsObserver || guest.Status == PlayerGameStatus.TableOwner || s.Account.Coins < table.BetMoney)
                {
                    return;
                }
                guest.Status = PlayerGameStatus.Ready;
                Tell(s, table, ApiEventTypes.PLAYER_STATUS_RETURN, guest.Position, guest.Status);
            });

            // The owner sets the bet: the challenger has to be ready again for it
            On(ApiEventTypes.CREATE_TABLE_REQUEST, (s, p) =>
            {
                var bet = p.Read<int>();
                var table = s.Account.Table;
                if (table.Match != null || table.Owner.Account != s.Account || bet < ServerConstants.MIN_BET_MONEY || bet > s.Account.Coins)
                {
                    return;
                }
                table.BetMoney = bet;
                Tell(s, table, ApiEventTypes.BET_MONEY_UPDATE, bet);
                foreach (var challenger in table.Players.Where(m => m.Status == PlayerGameStatus.Ready))
                {
                    challenger.Status = PlayerGameStatus.NotReady;
                    Tell(s, table, ApiEventTypes.PLAYER_STATUS_RETURN, challenger.Position, challenger.Status);
                }
                TableChanged(table);
            });

            On(ApiEventTypes.CREATE_TABLE_REQUEST_CO_TUONG, (s, p) =>
            {
                p.Read<int>();
                var rule = p.Read<CoUpRules>();
                var table = s.Account.Table;
                if (table.Match == null && table.Owner.Account == s.Account)
                {
                    table.Rule = rule;
                    Tell(s, table, ApiEventTypes.SETUP_RULE_RETURN, rule);
                }
            });

            // The owner starts the match once the challenger is ready
            On(ApiEventTypes.GAME_DEAL_CARD_REQUEST, (s, p) =>
            {
                var table = s.Account.Table;
                var players = table.Players;
                if (table.Match == null && players.Count == 2 && players[0].Account == s.Account && players[1].Status == PlayerGameStatus.Ready
                    && players.All(m => m.Account.Coins >= table.BetMoney))
                {
                    Start(s, table);
                }
            });

            On(ApiEventTypes.GAME_CO_TUONG_MOVE_REQUEST, (s, p) =>
            {
                var fromCol = p.Read<byte>();
                var fromRow = p.Read<byte>();
                var toCol = p.Read<byte>();
                var toRow = p.Read<byte>();
                var table = s.Account.Table;
                var match = table != null ? table.Match : null;
                if (match != null && match.Active.Account == s.Account)
                {
                    Move(s, table, new BoardPosition(Board.ReverseRow(fromRow), fromCol), new BoardPosition(Board.ReverseRow(toRow), toCol));
                }
            });

            On(ApiEventTypes.GAME_CO_TUONG_OFFER_REQUEST, (s, p) =>
            {
                var code = p.Read<ChessOfferCodes>();
                var table = s.Account.Table;
                var match = table != null ? table.Match : null;
                var guest = match != null ? table.Find(s.Account) : null;
                if (guest == null || (guest != match.First && guest != match.Second))
                {
                    return;
                }
                var other = match.Other(guest);
                switch (code)
                {
                    case ChessOfferCodes.DRAW_REQUEST:
                        match.DrawOfferedBy = guest;
                        Send(s, other.Account, ApiEventTypes.CHESS_OFFER, ChessOfferCodes.DRAW_REQUEST);
                        break;
                    case ChessOfferCodes.DRAW_ACCEPT:
                        if (match.DrawOfferedBy == other)
                        {
                            Finish(s, table, null, FinishGameTypes.Draw);
                        }
                        break;
                    case ChessOfferCodes.DRAW_REFUSE:
                        if (match.DrawOfferedBy == other)
                        {
                            match.DrawOfferedBy = null;
                            Send(s, other.Account, ApiEventTypes.CHESS_OFFER, ChessOfferCodes.DRAW_REFUSE);
                        }
                        break;
                    case ChessOfferCodes.SURENDER:
                        Tell(s, table, ApiEventTypes.INFOR_RETURN, MoveStateCodes.DAU_HANG, guest.Position);
                        Finish(s, table, other, FinishGameTypes.WinBySurrender);
                        break;
                }
            });

            // After the link came back: the table and the match as they are now
            On(ApiEventTypes.SYNC_REQUEST, (s, p) =>
            {
                if (s.Account.Table != null)
                {
                    SendTableInfo(s, s.Account.Table);
                }
            });

            clock = new Timer(_ => Tick(), null, 500, 500);
        }

        void Start(Session s, Table table)
        {
            var players = table.Players;
            var first = Dealer.Next(2);
            var match = new Match
            {
                Id = (byte)Dealer.Next(256),
                Board = new Board(table.Room.Game == GameIds.CoTuong),
                First = players[first],
                Second = players[1 - first],
                MoveStarted = DateTime.Now
            };
            match.Active = match.First;
            match.Remain[0] = match.Remain[1] = table.Room.GameTime;
            foreach (var piece in match.Board.GetBoardPieces())
            {
                match.Ranks[piece.Piece.Index] = piece.Piece.PosRank;
            }
            if (table.Room.Game == GameIds.CoUp)
            {
                // each side's face-down pieces (all but the general) take each other's ranks at random
                for (int side = 0; side < 32; side += 16)
                {
                    var ranks = Enumerable.Range(side + 1, 15).Select(i => match.Ranks[i]).OrderBy(m => Dealer.Next()).ToList();
                    for (int i = 0; i < 15; i++)
                    {
                        match.Ranks[side + 1 + i] = ranks[i];
                    }
                }
            }
            match.Positions.Add(Position(match.Board));
            table.Match = match;
            table.IsPlaying = true;
            Tell(s, table, ApiEventTypes.PREPARE_NEW_GAME, match.Id);
            Tell(s, table, ApiEventTypes.DEAL_CARD_RETURN, match.First.Position, match.Second.Position);
            TableChanged(table);
        }

        void Move(Session s, Table table, BoardPosition from, BoardPosition to)
        {
            var match = table.Match;
            var board = match.Board;
            var cell = board.GetBoardPieceAt(from);
            var move = cell.Piece == null ? null : board.GetAllMoves(cell).FirstOrDefault(m => m.To.Position == to);
            if (move == null || move.GotChecked || cell.Piece.Color != board.CurrentTurn)
            {
                s.Send(ApiEventTypes.INFOR_RETURN, MoveStateCodes.LO_MAT_VUA, match.Active.Position);
                return;
            }
            var moved = cell.Piece;
            var captured = move.To.Piece;
            var hidden = !moved.Revealed;
            var capturedHidden = captured != null && !captured.Revealed;
            // a move that makes the same position a third time is refused
            var trial = new Board(true);
            trial.Reset(board.GetBoardPieces().Select(m => new BoardPiece(m.Piece, m.Position)).ToArray(), new Piece[0]);
            trial.CurrentTurn = board.CurrentTurn;
            trial.MakeMove(from, to, false);
            var position = Position(trial);
            if (match.Positions.Count(m => m == position) >= 2)
            {
                s.Send(ApiEventTypes.INFOR_RETURN, MoveStateCodes.LAP_3_LAN, match.Active.Position);
                return;
            }
            board.MakeMove(from, to, true);
            match.Positions.Add(position);

            var mover = match.Active;
            var now = DateTime.Now;
            match.Remain[match.Index(mover)] -= now - match.MoveStarted;
            match.MoveStarted = now;
            match.Active = match.Other(mover);
            match.DrawOfferedBy = null;
            match.LastFrom = Square(from);
            match.LastTo = Square(to);
            Tell(s, table, ApiEventTypes.MOVE_PIECE, (byte)from.Col, (byte)Board.ReverseRow(from.Row), (byte)to.Col, (byte)Board.ReverseRow(to.Row),
                match.Remain[match.Index(mover)]);

            // Cờ Úp: a face-down piece shows its real rank when it first moves, a captured one when the rule turns it over
            if (hidden)
            {
                Reveal(s, table, moved, to);
            }
            if (capturedHidden && table.Rule == CoUpRules.CoLat)
            {
                Reveal(s, table, captured, to);
            }

            // check and mate are worked out after the reveal: a revealed piece attacks as its real rank
            var opponent = board.CurrentTurn;
            var canMove = board.GetBoardPieces().Where(m => m.Piece.Color == opponent).ToList()
                .Any(m => board.GetAllMoves(m).Any(x => !x.GotChecked));
            if (board.IsInCheck(opponent))
            {
                Tell(s, table, ApiEventTypes.INFOR_RETURN, canMove ? MoveStateCodes.CHIEU : MoveStateCodes.CHIEU_HET, mover.Position);
            }
            if (!canMove)
            {
                Finish(s, table, mover, FinishGameTypes.WinNormal);
            }
        }

        void Reveal(Session s, Table table, Piece piece, BoardPosition at)
        {
            var rank = table.Match.Ranks[piece.Index];
            table.Match.Board.Reveal(new RealTypeData { PieceIndex = piece.Index, PieceType = (byte)rank });
            Tell(s, table, ApiEventTypes.REAL_TYPE_RETURN, piece.Index, (byte)rank, (byte)at.Col, (byte)Board.ReverseRow(at.Row));
        }

        static sbyte Square(BoardPosition p)
        {
            return (sbyte)(Board.ReverseRow(p.Row) * 9 + p.Col);
        }

        static string Position(Board board)
        {
            return board.CurrentTurn + ":" + string.Join(",", board.GetBoardPieces()
                .OrderBy(m => m.Position.Row * 9 + m.Position.Col).Select(m => m.Position.Row * 9 + m.Position.Col + "" + m.Piece.Color + m.Piece.Rank));
        }

        /// <summary>
        /// Ends the match: winner (null: a draw) takes the bet from the other, both Elos move, everyone at the table is told,
        /// the result is recorded, and the challenger has to be ready again for the next match.
        /// </summary>
        void Finish(Session s, Table table, Guest winner, FinishGameTypes type)
        {
            var match = table.Match;
            var game = table.Room.Game;
            var players = new[] { match.First, match.Second };
            var elos = players.Select(m => m.Account.Elo(game)).ToArray();
            var before = elos.ToArray();
            EloLogics.CalculateElos(elos, winner == null ? -1 : match.Index(winner));
            var loser = winner == null ? null : match.Other(winner);
            var money = loser == null ? 0 : Math.Min(table.BetMoney, loser.Account.Coins);
            var data = new List<object> { winner != null ? winner.Position : (byte)255, type };
            for (int i = 0; i < 2; i++)
            {
                var account = players[i].Account;
                var delta = players[i] == winner ? money : players[i] == loser ? -money : 0;
                account.Coins += delta;
                if (game == GameIds.CoUp)
                {
                    account.EloCoUp = elos[i];
                }
                else
                {
                    account.EloCoTuong = elos[i];
                }
                data.AddRange(new object[] { players[i].Position, delta, elos[i] - before[i] });
            }
            table.Match = null;
            table.IsPlaying = false;
            foreach (var guest in table.Players.Where(m => m.Status == PlayerGameStatus.Ready))
            {
                guest.Status = PlayerGameStatus.NotReady;
            }
            State.Results.Add(new Result
            {
                Game = game,
                Winner = (winner ?? match.First).Account.Name,
                Loser = (loser ?? match.Second).Account.Name,
                Draw = winner == null,
                Played = PlayTime(match, table.Room),
                WinnerElo = before[match.Index(winner ?? match.First)],
                LoserElo = before[match.Index(loser ?? match.Second)],
                BetMoney = table.BetMoney,
                Date = DateTime.Now
            });
            Tell(s, table, ApiEventTypes.FINISH_GAME_RETURN, data.ToArray());
            TableChanged(table);
        }

        /// <summary>
        /// The clocks: the player to move who has run out of time for the move or the match loses it; a player whose connection
        /// closed keeps his seat during a match, and leaves a table without one when he is not back within the reconnect time.
        /// </summary>
        void Tick()
        {
            lock (Lock)
            {
                foreach (var table in State.Rooms.SelectMany(m => m.Tables).Where(m => m.Match != null).ToList())
                {
                    var match = table.Match;
                    var spent = DateTime.Now - match.MoveStarted;
                    if (spent > table.Room.MoveTime || spent > match.Remain[match.Index(match.Active)])
                    {
                        Tell(null, table, ApiEventTypes.INFOR_RETURN, MoveStateCodes.HET_GIO, match.Active.Position);
                        Finish(null, table, match.Other(match.Active), FinishGameTypes.WinByTime);
                        Log("table {0}: {1} ran out of time", table.Id, match.Active.Account.Name);
                    }
                }
                foreach (var account in State.Accounts.Where(m => m.Table != null && m.Table.Match == null && Online(m.Name) == null
                    && DateTime.Now - m.Dropped > ReconnectTime).ToList())
                {
                    Log("table {0}: {1} left, not back", account.Table.Id, account.Name);
                    Stand(account);
                }
            }
        }

        /// <summary>
        /// Sends an event to everyone at the table (to the asking session as its reply).
        /// </summary>
        void Tell(Session s, Table table, ApiEventTypes type, params object[] data)
        {
            foreach (var guest in table.Guests.ToList())
            {
                Send(s, guest.Account, type, data);
            }
        }

        /// <summary>
        /// Sends an event to a player: as the reply when it is the asking session's player, else pushed.
        /// </summary>
        void Send(Session s, Account to, ApiEventTypes type, params object[] data)
        {
            if (s != null && s.Account == to)
            {
                s.Send(type, data);
            }
            else
            {
                Push(to, type, data);
            }
        }
    }
}
