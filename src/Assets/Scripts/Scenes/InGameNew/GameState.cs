using System;
using System.Collections.Generic;
using System.Linq;

using Assets.Scripts.API.Enums;
using Assets.Scripts.API.ServerData;
using Assets.Scripts.Common.Extensions;
using Assets.Scripts.GameLogic;
using Assets.Scripts.GameLogic.Xiangqi;

namespace Assets.Scripts.Scenes.InGameNew
{
    /// <summary>
    /// Client-side state for one table: players, board, turn and clocks. Server messages update it,
    /// and each update raises the matching event for the scene.
    /// </summary>
    public class GameState
    {
        /// <summary>
        /// Whether the board has been synchronized with the server.
        /// </summary>
        public bool IsBoardSynced;

        private List<TablePlayer> players = new List<TablePlayer>();

        /// <summary>
        /// The pending friend requests.
        /// </summary>
        public List<FriendRequestData> FriendRequests = new List<FriendRequestData>();

        /// <summary>
        /// Occurs when [game finished].
        /// </summary>
        public event Action GameFinished;

        /// <summary>
        /// Occurs when [game resumed].
        /// </summary>
        public event Action GameResumed;

        /// <summary>
        /// Occurs when [game setting up].
        /// </summary>
        public event Action GameSettingUp;

        /// <summary>
        /// Occurs when [has turn].
        /// </summary>
        public event Action HasTurn;

        /// <summary>
        /// Occurs when [lose turn].
        /// </summary>
        public event Action LoseTurn;

        /// <summary>
        /// Occurs when [new game ready].
        /// </summary>
        public event Action NewGameReady;

        /// <summary>
        /// Occurs when [table info updated].
        /// </summary>
        public event Action TableInfoUpdated;

        /// <summary>
        /// Occurs when [observer joined].
        /// </summary>
        public event Action<TablePlayer> ObserverJoined;

        /// <summary>
        /// Occurs when [player joined].
        /// </summary>
        public event Action<TablePlayer> PlayerJoined;

        /// <summary>
        /// Occurs when [player left].
        /// </summary>
        public event Action<TablePlayer> PlayerLeft;

        /// <summary>
        /// Occurs when [player stood up].
        /// </summary>
        public event Action<TablePlayer> PlayerStoodUp;

        /// <summary>
        /// Occurs when [player sat down].
        /// </summary>
        public event Action<TablePlayer> PlayerSatDown;

        /// <summary>
        /// Occurs when [owner changed].
        /// </summary>
        public event Action<TablePlayer> OwnerChanged;

        /// <summary>
        /// Occurs when [player ready].
        /// </summary>
        public event Action<TablePlayer> PlayerReady;

        /// <summary>
        /// Occurs when [player unready].
        /// </summary>
        public event Action<TablePlayer> PlayerUnready;

        /// <summary>
        /// Occurs when [bet money changed].
        /// </summary>
        public event Action<int> BetMoneyChanged;

        /// <summary>
        /// Occurs when [co up rule changed].
        /// </summary>
        public event Action<CoUpRules> CoUpRuleChanged;

        /// <summary>
        /// Occurs when [game started].
        /// </summary>
        public event Action GameStarted;

        /// <summary>
        /// Occurs when [piece moved].
        /// </summary>
        public event Action<BoardMove, TimeSpan> PieceMoved;

        /// <summary>
        /// Occurs when [piece revealed].
        /// </summary>
        public event Action<Piece> PieceRevealed;

        /// <summary>
        /// Occurs when [checked].
        /// </summary>
        public event Action<TablePlayer> Checked;

        /// <summary>
        /// Occurs when [checked mate].
        /// </summary>
        public event Action<TablePlayer> CheckedMate;

        /// <summary>
        /// Occurs when [player surendered].
        /// </summary>
        public event Action<TablePlayer> PlayerSurendered;

        /// <summary>
        /// Occurs when [player timedout].
        /// </summary>
        public event Action<TablePlayer> PlayerTimedout;

        /// <summary>
        /// Occurs when [invalid move].
        /// </summary>
        public event Action<TablePlayer, MoveStateCodes> InvalidMove;

        /// <summary>
        /// Occurs when [game finished draw].
        /// </summary>
        public event Action GameFinishedDraw;

        /// <summary>
        /// Occurs when [game finished by surrender].
        /// </summary>
        public event Action<TablePlayer> GameFinishedBySurrender;

        /// <summary>
        /// Occurs when [game finished by timedout].
        /// </summary>
        public event Action<TablePlayer> GameFinishedByTimedout;

        /// <summary>
        /// Occurs when [game finished normally].
        /// </summary>
        public event Action<TablePlayer> GameFinishedNormally;

        /// <summary>
        /// Occurs when [observer chat forbidden].
        /// </summary>
        public event Action<TablePlayer> ObserverChatForbidden;

        /// <summary>
        /// Resets the specified game identifier.
        /// </summary>
        /// <param name="gameId">The game identifier.</param>
        public void Reset(GameIds gameId)
        {
            GameId = gameId;
            Board = new Board(gameId == GameIds.CoTuong);
            // Reset builds a new Board each time, so this handler is attached to every board
            // instance it creates.
            Board.ViolateRule += () =>
            {
                Globals.Debug.Log("VIOLATE CHESS RULE");
                // The sync index is lowered before Reconnect is called, so anything Reconnect
                // reads or sends sees the lowered value.
                Globals.Net.LastSyncEventIndex--;
                Globals.Net.OutEvents.Reconnect();
            };

            // Only players, phase, pending move, sync flag and friend requests are cleared. Bet,
            // timers, winner and LastGamePlayers keep their values.
            players.Clear();
            CurrentState = GamePhases.SettingUp;
            HasPendingMove = false;
            IsBoardSynced = false;
            FriendRequests.Clear();
        }

        /// <summary>
        /// Gets the match identifier.
        /// </summary>
        public byte MatchId { get; private set; }

        /// <summary>
        /// Gets the game identifier.
        /// </summary>
        public GameIds GameId { get; private set; }

        /// <summary>
        /// Gets the board.
        /// </summary>
        public Board Board { get; private set; }

        /// <summary>
        /// Gets the bet money.
        /// </summary>
        public int BetMoney
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the active player position.
        /// </summary>
        public byte ActivePlayerPosition { get; private set; }

        /// <summary>
        /// Gets the active player remain move time.
        /// </summary>
        public TimeSpan ActivePlayerRemainMoveTime { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this instance has pending move.
        /// </summary>
        public bool HasPendingMove { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance has pending draw request.
        /// </summary>
        public bool HasPendingDrawRequest { get; set; }

        /// <summary>
        /// Gets the first player position.
        /// </summary>
        public byte FirstPlayerPosition { get; private set; }

        /// <summary>
        /// Gets the first player game remain time.
        /// </summary>
        public TimeSpan FirstPlayerGameRemainTime { get; private set; }

        /// <summary>
        /// Gets the second player position.
        /// </summary>
        public byte SecondPlayerPosition { get; private set; }

        /// <summary>
        /// Gets the second player game remain time.
        /// </summary>
        public TimeSpan SecondPlayerGameRemainTime { get; private set; }

        /// <summary>
        /// Gets the current state.
        /// </summary>
        public GamePhases CurrentState { get; set; }

        /// <summary>
        /// Determines whether this instance is playing.
        /// </summary>
        /// <returns></returns>
        public bool IsPlaying()
        {
            return CurrentState == GamePhases.Playing;
        }

        /// <summary>
        /// Gets the finish game data.
        /// </summary>
        public FinishGameData FinishGameData { get; private set; }

        /// <summary>
        /// Gets the last move.
        /// </summary>
        public TableSyncData.Move LastMove { get; private set; }

        /// <summary>
        /// Gets the winner position.
        /// </summary>
        public byte WinnerPosition
        {
            get;
            private set;
        }

        /// <summary>
        /// Determines whether this instance is draw.
        /// </summary>
        public bool IsDraw()
        {
            // A WinnerPosition above 128 marks a draw, and 128 or below is read as a seat
            // position. For example, 200 means a draw and 1 means seat 1 won. The default of 0
            // counts as a win by seat 0, not a draw.
            return WinnerPosition > 128;
        }

        /// <summary>
        /// Gets the last game players.
        /// </summary>
        public List<TablePlayer> LastGamePlayers { get; private set; }

        /// <summary>
        /// Gets the name of the winner.
        /// </summary>
        public string WinnerName
        {
            get
            {
                if (IsDraw()) return string.Empty;
                // This needs LastGamePlayers, which is only set by StartGame or by a sync in
                // Playing. It returns the first player on the winning seat, or null if none
                // matches.
                return LastGamePlayers.Where(m => m.Position == WinnerPosition)
                    .Select(m => m.PlayerName).FirstOrDefault();
            }
        }

        /// <summary>
        /// Gets the name of the loser.
        /// </summary>
        public string LoserName
        {
            get
            {
                if (IsDraw()) return string.Empty;
                // In a two-player snapshot, the loser is the one seat that is not the winner.
                return LastGamePlayers.Where(m => m.Position != WinnerPosition)
                    .Select(m => m.PlayerName).FirstOrDefault();
            }
        }

        /// <summary>
        /// Gets the game time.
        /// </summary>
        public TimeSpan GameTime { get; private set; }

        /// <summary>
        /// Gets the move time.
        /// </summary>
        public TimeSpan MoveTime { get; private set; }

        /// <summary>
        /// Gets the co up rule.
        /// </summary>
        public CoUpRules CoUpRule { get; private set; }

        /// <summary>
        /// Gets the bet money options.
        /// </summary>
        public int[] BetMoneyOptions { get; private set; }

        /// <summary>
        /// Gets the left player.
        /// </summary>
        public TablePlayer GetLeftPlayer()
        {
            // Seated users always see themselves on the left. An observer sees the owner on the
            // left only when both seats are taken, and otherwise sees an empty left side.
            var role = GetLocalPlayerRole();
            switch (role)
            {
                case PlayerRole.Observer:
                    return IsFull() ? GetOwner() : null;

                case PlayerRole.Owner:
                case PlayerRole.Challenger:
                default:
                    return GetLocalPlayer();
            }
        }

        /// <summary>
        /// Gets the right player.
        /// </summary>
        public TablePlayer GetRightPlayer()
        {
            var role = GetLocalPlayerRole();
            switch (role)
            {
                case PlayerRole.Observer:
                    // An observer at a table with only an owner sees the owner on the right.
                    return IsFull() ? GetChallenger() : GetOwner();

                case PlayerRole.Owner:
                case PlayerRole.Challenger:
                default:
                    return GetOtherPlayer(GetLocalPlayer());
            }
        }

        /// <summary>
        /// Gets the joined players.
        /// </summary>
        public IEnumerable<TablePlayer> GetJoinedPlayers()
        {
            // The owner counts as joined even if marked as an observer. Everyone else counts only
            // when seated.
            return players.Where(m => m.Status == PlayerGameStatus.TableOwner || !m.IsObserver);
        }

        /// <summary>
        /// Gets the joined player count.
        /// </summary>
        public int GetJoinedPlayerCount()
        {
            return GetJoinedPlayers().Count();
        }

        /// <summary>
        /// Determines whether this instance is full.
        /// </summary>
        public bool IsFull()
        {
            // A table counts as full at two or more joined players.
            return GetJoinedPlayerCount() >= 2;
        }

        /// <summary>
        /// Gets the player at.
        /// </summary>
        /// <param name="position">The position.</param>
        public TablePlayer GetPlayerAt(byte position)
        {
            return players.FirstOrDefault(m => m.Position == position);
        }

        /// <summary>
        /// Gets the name of the player by.
        /// </summary>
        /// <param name="playerName">Name of the player.</param>
        public TablePlayer GetPlayerByName(string playerName)
        {
            // Names match without regard to case, and the first match wins.
            return players.FirstOrDefault(m => string.Compare(m.PlayerName, playerName, StringComparison.OrdinalIgnoreCase) == 0);
        }

        /// <summary>
        /// Gets the move first player.
        /// </summary>
        public TablePlayer GetMoveFirstPlayer()
        {
            return GetPlayerAt(FirstPlayerPosition);
        }

        /// <summary>
        /// Gets the other joined player.
        /// </summary>
        /// <param name="position">The position.</param>
        public TablePlayer GetOtherJoinedPlayer(byte position)
        {
            return GetJoinedPlayers().FirstOrDefault(m => m.Position != position);
        }

        /// <summary>
        /// Gets the other player.
        /// </summary>
        /// <param name="player">The player.</param>
        public TablePlayer GetOtherPlayer(TablePlayer player)
        {
            foreach (var p in GetJoinedPlayers())
            {
                // This uses reference equality. A null player returns the first joined player, and
                // null comes back only when nobody has joined.
                if (p != player) return p;
            }
            return null;
        }

        /// <summary>
        /// Gets the owner.
        /// </summary>
        public TablePlayer GetOwner()
        {
            return players.FirstOrDefault(m => m.Status == PlayerGameStatus.TableOwner);
        }

        /// <summary>
        /// Gets the challenger.
        /// </summary>
        public TablePlayer GetChallenger()
        {
            // The challenger is the first seated player who is not the owner.
            return players.FirstOrDefault(m => m.Status != PlayerGameStatus.TableOwner && !m.IsObserver);
        }

        /// <summary>
        /// Determines whether [is setup ready].
        /// </summary>
        /// <returns></returns>
        public bool IsSetupReady()
        {
            // Only the challenger's ready status is checked. The owner's status plays no part.
            var challenger = GetChallenger();
            return challenger != null && challenger.Status == PlayerGameStatus.Ready;
        }

        /// <summary>
        /// Updates the table information.
        /// </summary>
        /// <param name="data">The data.</param>
        public void UpdateTableInfo(TableDetailData data)
        {
            BetMoney = data.BetCoin;
            // The whole list is replaced, so TablePlayer references held elsewhere stop being
            // updated. Friend always starts false here.
            players = data.Players.Select(m => new TablePlayer()
            {
                AvatarId = m.AvatarId,
                Coins = m.Coins,
                Elo = m.Elo,
                Friend = false,
                IsObserver = m.IsObserver,
                Level = m.Level,
                PlayerName = m.PlayerName,
                Position = m.Position,
                Status = m.Status
            }).ToList();

            // The local player's coins and avatar from the server overwrite the app-wide user
            // values.
            var localPlayer = GetLocalPlayer();
            if (localPlayer != null)
            {
                Globals.App.User.Coins = localPlayer.Coins;
                Globals.App.User.AvatarId = localPlayer.AvatarId;
            }

            // StartGame, FinishGame, MovePiece and RevealPiece are ignored until this flag is set.
            IsBoardSynced = true;
            TableInfoUpdated.Raise();
        }

        /// <summary>
        /// Prepares the new game.
        /// </summary>
        /// <param name="matchId">The match identifier.</param>
        public void PrepareNewGame(byte matchId)
        {
            MatchId = matchId;
            // The sync index restarts at 0 for each new match.
            Globals.Net.LastSyncEventIndex = 0;
            HasPendingMove = false;
            HasPendingDrawRequest = false;
            NewGameReady.Raise();
        }

        /// <summary>
        /// Updates the table synchronize.
        /// </summary>
        /// <param name="data">The data.</param>
        public void UpdateTableSync(TableSyncData data)
        {
            CoUpRule = data.Rule;
            CurrentState = ConvertGameState(data.GameStatus);
            GameTime = data.GameTime;
            MoveTime = data.MoveTime;

            // Positions, clocks, last move and chat flag are only copied while Playing. In other
            // phases they keep their previous values.
            if (data.GameStatus == GameStatus.Playing)
            {
                ActivePlayerPosition = data.ActivePlayerPosition;
                ActivePlayerRemainMoveTime = data.MoveRemainingTime;
                FirstPlayerPosition = data.FirstPlayerPosition;
                SecondPlayerPosition = data.SecondPlayerPosition;
                FirstPlayerGameRemainTime = data.GameRemainTime1;
                SecondPlayerGameRemainTime = data.GameRemainTime2;
                LastMove = data.LastMove;
                IsObserverChatForbidden = !data.AllowObserverChat;

                // A null or empty piece array falls back to the default starting layout for the
                // game type.
                if (data.Pieces != null && data.Pieces.Length > 0)
                {
                    InitBoard(data.Pieces);
                }
                else
                {
                    ResetBoard();
                }

                // The first mover always plays Red, so the side to move comes from whether the
                // active seat is the first seat.
                Board.CurrentTurn = ActivePlayerPosition == FirstPlayerPosition ? PieceColors.Red : PieceColors.Black;
            }
            else
            {
                ResetBoard();
            }

            IsBoardSynced = true;

            if (CurrentState == GamePhases.Playing)
            {
                // This snapshot uses the current player list. UpdateTableInfo must run first, or
                // the entries may be null.
                LastGamePlayers = new List<TablePlayer>();
                LastGamePlayers.Add(GetLeftPlayer());
                LastGamePlayers.Add(GetRightPlayer());

                GameResumed.Raise();
            }
            else
            {
                GameSettingUp.Raise();
            }
        }

        /// <summary>
        /// Inits the board.
        /// </summary>
        private void InitBoard(TableSyncData.Piece[] pieces)
        {
            var boardPieces = new List<BoardPiece>();
            var prisoners = new List<Piece>();

            // The array index is the piece identifier passed to ParsePiece, cast to byte.
            for (int i = 0; i < pieces.Length; i++)
            {
                var ptype = pieces[i];
                var piece = Board.ParsePiece((byte)i, ptype);

                // Co tuong pieces are always face up, and their true rank is their positional
                // rank. In co up, the server's face-up flag decides.
                if (GameId == GameIds.CoTuong)
                {
                    piece.TrueRank = piece.PosRank;
                    piece.Revealed = true;
                }
                else
                {
                    piece.Revealed = ptype.IsFaceUp;
                }

                // Dead pieces go to the prisoner list and get no board square.
                if (ptype.IsDead)
                {
                    prisoners.Add(piece);
                }
                else
                {
                    boardPieces.Add(new BoardPiece(
                        piece,
                        new BoardPosition(
                            Board.ReverseRow(ptype.Row),
                            ptype.Col)));
                }
            }

            Board.Reset(boardPieces.ToArray(), prisoners.ToArray());
        }

        /// <summary>
        /// Resets the board.
        /// </summary>
        public void ResetBoard()
        {
            // Co tuong starts from the standard layout, and every other game starts with all
            // pieces unrevealed.
            if (GameId == GameIds.CoTuong)
            {
                Board.Reset();
            }
            else
            {
                Board.ResetUnrevealed();
            }

            LastMove = null;
        }

        /// <summary>
        /// Converts the state of the game.
        /// </summary>
        /// <param name="state">The state.</param>
        private GamePhases ConvertGameState(GameStatus state)
        {
            switch (state)
            {
                case GameStatus.Playing:
                    return GamePhases.Playing;

                case GameStatus.Finished:
                    return GamePhases.Finished;

                default:
                    return GamePhases.SettingUp;
            }
        }

        /// <summary>
        /// Updates the bet money options.
        /// </summary>
        /// <param name="data">The data.</param>
        public void UpdateBetMoneyOptions(int[] data)
        {
            BetMoneyOptions = data;
        }

        /// <summary>
        /// Players the join.
        /// </summary>
        /// <param name="data">The data.</param>
        public void PlayerJoin(TableJoinData data)
        {
            var player = new TablePlayer()
            {
                AvatarId = data.AvatarId,
                Coins = data.Coins,
                Elo = data.Elo,
                Friend = false,
                IsObserver = data.IsObserver,
                Level = data.Level,
                PlayerName = data.PlayerName,
                Position = data.Position,
                Status = data.Status
            };
            players.Add(player);

            if (player.IsObserver)
            {
                ObserverJoined.Raise(player);
            }
            else
            {
                PlayerJoined.Raise(player);
            }
        }

        /// <summary>
        /// Players the leave.
        /// </summary>
        /// <param name="position">The position.</param>
        public void PlayerLeave(byte position)
        {
            var player = GetPlayerAt(position);
            if (player != null)
            {
                players.Remove(player);
                PlayerLeft.Raise(player);
            }
        }

        /// <summary>
        /// Updates the observer status.
        /// </summary>
        /// <param name="data">The data.</param>
        public void UpdateObserverStatus(ObserverStatusData data)
        {
            var player = GetPlayerAt(data.Position);
            if (player != null)
            {
                player.IsObserver = data.IsObserver;

                if (player.IsObserver)
                {
                    // Standing up drops the player back to NotReady. Sitting down keeps whatever
                    // status they had.
                    player.Status = PlayerGameStatus.NotReady;
                    PlayerStoodUp.Raise(player);
                }
                else
                {
                    PlayerSatDown.Raise(player);
                }
            }
        }

        /// <summary>
        /// Updates the player status.
        /// </summary>
        /// <param name="data">The data.</param>
        public void UpdatePlayerStatus(PlayerStatusData data)
        {
            var player = GetPlayerAt(data.Position);
            if (player != null)
            {
                player.Status = data.Status;
                // Any status other than owner or Ready is reported as unready.
                if (player.Status == PlayerGameStatus.TableOwner)
                {
                    OwnerChanged.Raise(player);
                }
                else if (player.Status == PlayerGameStatus.Ready)
                {
                    PlayerReady.Raise(player);
                }
                else
                {
                    PlayerUnready.Raise(player);
                }
            }
        }

        /// <summary>
        /// Updates the bet money.
        /// </summary>
        /// <param name="betMoney">The bet money.</param>
        public void UpdateBetMoney(int betMoney)
        {
            BetMoney = betMoney;
            BetMoneyChanged.Raise(betMoney);
        }

        /// <summary>
        /// Updates the co up rule.
        /// </summary>
        /// <param name="rule">The rule.</param>
        public void UpdateCoUpRule(CoUpRules rule)
        {
            CoUpRule = rule;
            CoUpRuleChanged.Raise(rule);
        }

        /// <summary>
        /// Starts the game.
        /// </summary>
        /// <param name="data">The data.</param>
        public void StartGame(DealCardData data)
        {
            // A deal that arrives before the table has been synced is dropped entirely.
            if (!IsBoardSynced) return;

            ResetBoard();
            FirstPlayerPosition = data.FirstPlayerPosition;
            SecondPlayerPosition = data.SecondPlayerPosition;
            // The first mover always has the first turn.
            ActivePlayerPosition = FirstPlayerPosition;
            CurrentState = GamePhases.Playing;

            // Chat restriction and auto-rejecting draws are reset for every new game.
            IsObserverChatForbidden = false;
            AutoRejectDrawRequest = false;

            // The two seats are copied at start so that WinnerName and LoserName still resolve
            // after a player leaves or the list is replaced.
            LastGamePlayers = new List<TablePlayer>();
            LastGamePlayers.Add(GetLeftPlayer());
            LastGamePlayers.Add(GetRightPlayer());
            GameStarted.Raise();
        }

        /// <summary>
        /// Determines whether this instance [can play].
        /// </summary>
        /// <returns></returns>
        private bool CanPlay()
        {
            // Finishing counts as playable, so moves and reveals that arrive after FinishGame and
            // before a Finished sync are still applied.
            return IsBoardSynced && (CurrentState == GamePhases.Playing || CurrentState == GamePhases.Finishing);
        }

        /// <summary>
        /// Moves the piece.
        /// </summary>
        /// <param name="data">The data.</param>
        public void MovePiece(MovePieceData data)
        {
            if (!CanPlay()) return;

            // Any move from the server clears both pending flags, which re-enables
            // CanLocalMakeMove for the local side.
            HasPendingMove = false;
            HasPendingDrawRequest = false;

            var move = Board.MakeMove(
                new BoardPosition(
                    Board.ReverseRow(data.FromRow),
                    data.FromCol),
                new BoardPosition(
                    Board.ReverseRow(data.ToRow),
                    data.ToCol),
                true);

            // A null move leaves the active seat unchanged, but the pending move and draw flags
            // above are still cleared.
            if (move != null)
            {
                // This needs exactly one other joined player. If no other joined player exists,
                // GetOtherJoinedPlayer returns null and reading Position fails.
                ActivePlayerPosition = GetOtherJoinedPlayer(ActivePlayerPosition).Position;
                PieceMoved.Raise(move, data.RemainTime);

                // Observers never get HasTurn or LoseTurn. A non-observer role also guarantees a
                // local player exists, which IsLocalPlayer(byte) below needs.
                if (GetLocalPlayerRole() != PlayerRole.Observer)
                {
                    if (IsLocalPlayer(ActivePlayerPosition))
                    {
                        HasTurn.Raise();
                    }
                    else
                    {
                        LoseTurn.Raise();
                    }
                }
            }
        }

        /// <summary>
        /// Reveals the piece.
        /// </summary>
        /// <param name="data">The data.</param>
        public void RevealPiece(RealTypeData data)
        {
            if (!CanPlay()) return;

            var piece = Board.Reveal(data);
            PieceRevealed.Raise(piece);
        }

        /// <summary>
        /// Updates the game status.
        /// </summary>
        /// <param name="data">The data.</param>
        public void UpdateGameStatus(InforData data)
        {
            // Unlike moves, status codes are only handled in Playing, so they are dropped once
            // FinishGame sets Finishing. Codes not listed below are ignored, and player may be
            // null.
            if (!IsPlaying()) return;

            TablePlayer player = GetPlayerAt(data.Position);

            switch (data.Code)
            {
                case MoveStateCodes.CHIEU:
                    Checked.Raise(player);
                    break;

                case MoveStateCodes.CHIEU_HET:
                    CheckedMate.Raise(player);
                    break;

                case MoveStateCodes.DAU_HANG:
                    PlayerSurendered.Raise(player);
                    break;

                case MoveStateCodes.HET_GIO:
                    PlayerTimedout.Raise(player);
                    break;

                case MoveStateCodes.LO_MAT_VUA:
                case MoveStateCodes.LOI_HET_CO:
                case MoveStateCodes.LAP_3_LAN:
                    InvalidMove.Raise(player, data.Code);
                    break;
            }
        }

        /// <summary>
        /// Finishes the game.
        /// </summary>
        /// <param name="data">The data.</param>
        public void FinishGame(FinishGameData data)
        {
            if (!IsBoardSynced) return;

            FinishGameData = data;
            // FinishGame sets Finishing rather than Finished. IsPlaying is then false, which lets
            // IsWinner and IsLoser answer, while CanPlay still accepts late moves.
            CurrentState = GamePhases.Finishing;
            WinnerPosition = data.WinnerPosition;

            foreach (var p in data.Players)
            {
                var player = GetPlayerAt(p.Position);
                if (player != null)
                {
                    // The deltas are added to the stored totals. Applying the same FinishGameData
                    // twice would add them twice. The deltas are also kept on the player for
                    // display.
                    player.Coins += p.DeltaMoney;
                    player.Elo += p.DeltaElo;
                    player.DeltaMoney = p.DeltaMoney;
                    player.DeltaElo = p.DeltaElo;

                    if (Globals.App.IsMe(player.PlayerName))
                    {
                        Globals.App.User.Coins = player.Coins;
                        Globals.App.User.Elo = player.Elo;
                    }
                }
            }

            // For a draw the winner position names no seat, so winner is usually null. It is only
            // passed to the win events.
            var winner = GetPlayerAt(data.WinnerPosition);
            switch (data.ResultType)
            {
                case FinishGameTypes.Draw:
                    GameFinishedDraw.Raise();
                    break;

                case FinishGameTypes.WinBySurrender:
                    GameFinishedBySurrender.Raise(winner);
                    break;

                case FinishGameTypes.WinByTime:
                    GameFinishedByTimedout.Raise(winner);
                    break;

                case FinishGameTypes.WinNormal:
                    GameFinishedNormally.Raise(winner);
                    break;
            }

            // GameFinished is raised after the result-specific event and also fires for result
            // types not handled above.
            GameFinished.Raise();
        }

        /// <summary>
        /// Forbids the observers to chat.
        /// </summary>
        /// <param name="position">The position.</param>
        public void ForbidObserverChat(byte position)
        {
            if (!IsPlaying()) return;

            var player = GetPlayerAt(position);
            // A forbid request counts only when it comes from the owner or a seated challenger. A
            // request from an observer position is ignored.
            if (player != null && !IsPlayerObserver(player))
            {
                IsObserverChatForbidden = true;
                ObserverChatForbidden.Raise(player);
            }
        }

        /// <summary>
        /// Gets the opponent.
        /// </summary>
        public TablePlayer GetOpponent()
        {
            if (IsLocalObserver()) return null;
            return GetOtherPlayer(GetLocalPlayer());
        }

        /// <summary>
        /// Gets the color of the opponent.
        /// </summary>
        public PieceColors GetOpponentColor()
        {
            var opponent = GetOpponent();
            // With no opponent, for example when the local user is observing, this falls back to
            // Red.
            return opponent == null ? PieceColors.Red : GetPlayerColor(opponent);
        }

        /// <summary>
        /// Determines whether [is opponent move first].
        /// </summary>
        public bool IsOpponentMoveFirst()
        {
            var opponent = GetOpponent();
            return opponent != null && opponent.Position == FirstPlayerPosition;
        }

        /// <summary>
        /// Determines whether [is owner move first].
        /// </summary>
        public bool IsOwnerMoveFirst()
        {
            var owner = GetOwner();
            return owner != null && owner.Position == FirstPlayerPosition;
        }

        /// <summary>
        /// Determines whether [is opponent ready].
        /// </summary>
        public bool IsOpponentReady()
        {
            var opponent = GetOpponent();
            return opponent != null && opponent.Status == PlayerGameStatus.Ready;
        }

        /// <summary>
        /// Determines whether [is local winner].
        /// </summary>
        public bool IsLocalWinner()
        {
            var localPlayer = GetLocalPlayer();
            return localPlayer != null && IsWinner(localPlayer);
        }

        /// <summary>
        /// Determines whether [is local loser].
        /// </summary>
        public bool IsLocalLoser()
        {
            var localPlayer = GetLocalPlayer();
            return localPlayer != null && IsLoser(localPlayer);
        }

        /// <summary>
        /// Determines whether [is local playing].
        /// </summary>
        public bool IsLocalPlaying()
        {
            return IsPlaying() && !IsLocalObserver();
        }

        /// <summary>
        /// Gets the left player status.
        /// </summary>
        public TablePlayerStatus GetLeftPlayerStatus()
        {
            return GetPlayerStatus(GetLeftPlayer());
        }

        /// <summary>
        /// Gets the right player status.
        /// </summary>
        public TablePlayerStatus GetRightPlayerStatus()
        {
            return GetPlayerStatus(GetRightPlayer());
        }

        /// <summary>
        /// Get player status.
        /// </summary>
        /// <param name="player">The player.</param>
        public TablePlayerStatus GetPlayerStatus(TablePlayer player)
        {
            // Only seated players get a status, and only while Playing. Otherwise this returns
            // null.
            if (player == null || player.IsObserver || !IsPlaying()) return null;

            var status = new TablePlayerStatus();
            status.HasTurn = player.Position == ActivePlayerPosition;
            status.MoveFirst = player.Position == FirstPlayerPosition;
            // The first mover's game clock belongs to FirstPlayerGameRemainTime, and the other
            // player's to SecondPlayerGameRemainTime.
            status.GameRemainTime = status.MoveFirst ? FirstPlayerGameRemainTime : SecondPlayerGameRemainTime;
            // Only the active player's move clock is running. The waiting player shows the full
            // MoveTime. For example, with MoveTime 60 s and 42 s left for the active player, the
            // waiting side shows 60 s.
            status.MoveRemainTime = status.HasTurn ? ActivePlayerRemainMoveTime : MoveTime;
            return status;
        }

        /// <summary>
        /// Gets the player role.
        /// </summary>
        /// <param name="player">The player.</param>
        public PlayerRole GetPlayerRole(TablePlayer player)
        {
            // A missing player counts as an observer. Ownership is checked before the observer
            // flag, so an owner is never reported as an observer.
            if (player == null) return PlayerRole.Observer;
            if (player.Status == PlayerGameStatus.TableOwner) return PlayerRole.Owner;
            if (player.IsObserver) return PlayerRole.Observer;
            return PlayerRole.Challenger;
        }

        /// <summary>
        /// Determines whether [is player observer].
        /// </summary>
        /// <param name="player">The player.</param>
        public bool IsPlayerObserver(TablePlayer player)
        {
            return GetPlayerRole(player) == PlayerRole.Observer;
        }

        /// <summary>
        /// Gets the color of the player.
        /// </summary>
        /// <param name="player">The player.</param>
        public PieceColors GetPlayerColor(TablePlayer player)
        {
            // The first mover takes the bottom color. Everyone else, including a null player, gets
            // the top color.
            return player == null ? Board.TOP_COLOR : (player.Position == FirstPlayerPosition ? Board.BOTTOM_COLOR : Board.TOP_COLOR);
        }

        /// <summary>
        /// Gets the local player.
        /// </summary>
        public TablePlayer GetLocalPlayer()
        {
            // Any exception while reading the app user is turned into "no local player".
            try
            {
                return GetPlayerByName(Globals.App.User.Username);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the role of the local player.
        /// </summary>
        public PlayerRole GetLocalPlayerRole()
        {
            var localPlayer = GetLocalPlayer();
            return GetPlayerRole(localPlayer);
        }

        /// <summary>
        /// Gets the color of the local player.
        /// </summary>
        public PieceColors GetLocalPlayerColor()
        {
            // Observers and unseated users are never the first mover, so they always get the top
            // color.
            return IsLocalMoveFirst() ? Board.BOTTOM_COLOR : Board.TOP_COLOR;
        }

        /// <summary>
        /// Determines whether [is local player turn].
        /// </summary>
        public bool IsLocalPlayerTurn()
        {
            var localPlayer = GetLocalPlayer();
            return localPlayer != null && localPlayer.Position == ActivePlayerPosition;
        }

        /// <summary>
        /// Determines whether [is local observer].
        /// </summary>
        public bool IsLocalObserver()
        {
            return GetLocalPlayerRole() == PlayerRole.Observer;
        }

        /// <summary>
        /// Determines whether [is local owner].
        /// </summary>
        public bool IsLocalOwner()
        {
            return GetLocalPlayerRole() == PlayerRole.Owner;
        }

        /// <summary>
        /// Determines whether [is local challenger].
        /// </summary>
        public bool IsLocalChallenger()
        {
            return GetLocalPlayerRole() == PlayerRole.Challenger;
        }

        /// <summary>
        /// Determines whether the specified player is local player.
        /// </summary>
        /// <param name="player">The player.</param>
        public bool IsLocalPlayer(TablePlayer player)
        {
            if (player == null) return false;
            return Globals.App.IsMe(player.PlayerName);
        }

        /// <summary>
        /// Determines whether the specified position is local player.
        /// </summary>
        /// <param name="position">The position.</param>
        public bool IsLocalPlayer(byte position)
        {
            // This needs a local player to be present. Callers check the local role first.
            return GetLocalPlayer().Position == position;
        }

        /// <summary>
        /// Determines whether [is local ready].
        /// </summary>
        public bool IsLocalReady()
        {
            var localPlayer = GetLocalPlayer();
            return localPlayer != null && !localPlayer.IsObserver && localPlayer.Status == PlayerGameStatus.Ready;
        }

        /// <summary>
        /// Determines whether [is local move first].
        /// </summary>
        public bool IsLocalMoveFirst()
        {
            var localPlayer = GetLocalPlayer();
            return localPlayer != null && !localPlayer.IsObserver && localPlayer.Position == FirstPlayerPosition;
        }

        /// <summary>
        /// Determines whether [can local make move].
        /// </summary>
        public bool CanLocalMakeMove()
        {
            if (!IsPlaying()) return false;
            if (!IsLocalPlayerTurn()) return false;
            // A pending move blocks another local move until the server's MovePiece clears the
            // flag.
            if (HasPendingMove) return false;
            return true;
        }

        /// <summary>
        /// Determines whether [is local color] [the specified color].
        /// </summary>
        /// <param name="color">The color.</param>
        public bool IsLocalColor(PieceColors color)
        {
            return GetLocalPlayerColor() == color;
        }

        /// <summary>
        /// Updates the local money.
        /// </summary>
        /// <param name="money">The money.</param>
        public void UpdateLocalMoney(int money)
        {
            var local = GetLocalPlayer();
            if (local != null)
            {
                local.Coins = money;
            }
        }

        /// <summary>
        /// Counts the observers.
        /// </summary>
        public int CountObservers()
        {
            // The owner is excluded even when marked as an observer.
            return players.Count(m => m.Status != PlayerGameStatus.TableOwner && m.IsObserver);
        }

        /// <summary>
        /// Determines whether this instance is co tuong.
        /// </summary>
        public bool IsCoTuong()
        {
            return GameId == GameIds.CoTuong;
        }

        /// <summary>
        /// Determines whether this instance is co up.
        /// </summary>
        public bool IsCoUp()
        {
            return GameId == GameIds.CoUp;
        }

        /// <summary>
        /// Gets the left player game remain time.
        /// </summary>
        public TimeSpan GetLeftPlayerGameRemainTime()
        {
            // This needs a left player. An observer at a table that is not full has none.
            if (GetLeftPlayer().Position == FirstPlayerPosition)
            {
                return FirstPlayerGameRemainTime;
            }
            else
            {
                return SecondPlayerGameRemainTime;
            }
        }

        /// <summary>
        /// Gets the right player game remain time.
        /// </summary>
        /// <returns></returns>
        public TimeSpan GetRightPlayerGameRemainTime()
        {
            // This needs a right player to exist.
            if (GetRightPlayer().Position == FirstPlayerPosition)
            {
                return FirstPlayerGameRemainTime;
            }
            else
            {
                return SecondPlayerGameRemainTime;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is observer chat forbidden.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is observer chat forbidden; otherwise, <c>false</c>.
        /// </value>
        public bool IsObserverChatForbidden { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [automatic reject draw request].
        /// </summary>
        /// <value>
        /// <c>true</c> if [automatic reject draw request]; otherwise, <c>false</c>.
        /// </value>
        public bool AutoRejectDrawRequest { get; set; }

        /// <summary>
        /// Checks the chat status.
        /// </summary>
        /// <returns></returns>
        public ChatStatus CheckChatStatus()
        {
            if (!IsPlaying()) return ChatStatus.CanChat;
            // Seated players can always chat. Observers are restricted only while Playing and only
            // after a forbid request.
            if (IsLocalObserver() && IsObserverChatForbidden) return ChatStatus.ObserverChatForbidden;
            return ChatStatus.CanChat;
        }

        /// <summary>
        /// Determines whether the specified player is winner.
        /// </summary>
        /// <param name="player">The player.</param>
        /// <returns></returns>
        public bool IsWinner(TablePlayer player)
        {
            // There is no winner or loser while Playing or after a draw. Names are compared
            // without regard to case, and player must not be null.
            if (IsPlaying()) return false;
            if (IsDraw()) return false;
            return string.Compare(player.PlayerName, WinnerName, StringComparison.OrdinalIgnoreCase) == 0;
        }

        /// <summary>
        /// Determines whether the specified player is loser.
        /// </summary>
        /// <param name="player">The player.</param>
        /// <returns></returns>
        public bool IsLoser(TablePlayer player)
        {
            if (IsPlaying()) return false;
            if (IsDraw()) return false;
            return string.Compare(player.PlayerName, LoserName, StringComparison.OrdinalIgnoreCase) == 0;
        }

        /// <summary>
        /// Determines whether this instance [can chat].
        /// </summary>
        /// <returns></returns>
        public bool CanChat()
        {
            if (!IsLocalObserver()) return true;
            if (!IsPlaying()) return true;
            return !IsObserverChatForbidden;
        }

        /// <summary>
        /// Determines whether this instance is empty.
        /// </summary>
        /// <returns></returns>
        public bool IsEmpty()
        {
            // Observers are not counted, so a table with only observers is reported empty.
            return GetJoinedPlayerCount() == 0;
        }
    }
}
