/*
 * Draws a Xiangqi board from a GameState, turns taps into move requests and animates the moves
 * that GameBoard is told to make. UpdateStates rebuilds all piece views from GameState.Board.
 * Piece_Click and Move_Click select a local piece, show its legal targets and send a chosen move
 * through MoveRequested. The request stays in pendingMove, which blocks further input and is
 * re-sent by FixedUpdate until MakeMove, UpdateStates or ClearMove clears it. Every screen
 * position passes through NormalizeBoardPosition, so the local player's side, or the owner's side
 * for observers, decides whether the board is drawn reversed.
 */
namespace Assets.Scripts.Scenes.InGameNew
{
    using Assets.Scripts.API.Enums;
    using Assets.Scripts.Common.Extensions;
    using Assets.Scripts.Effects;
    using Assets.Scripts.GameLogic.Xiangqi;
    using Assets.Scripts.Unity;
    using UnityEngine;
    using UnityEngine.UI;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    public class GameBoard : MonoBehaviour
    {
        /// <summary>
        /// Area of the game board. All pieces are children of this Game Object.
        /// </summary>
        public RectTransform boardArea;

        /// <summary>
        /// Big container which contains all pieces.
        /// </summary>
        public GameObject pieceContainer;

        /// <summary>
        /// Big container which contains all move markers (green or dark red dot).
        /// </summary>
        public GameObject moveContainer;

        /// <summary>
        /// Marker over the origin square of lastMove. ShowLastMove shows it, and it is hidden while
        /// a move is requested or animating.
        /// </summary>
        public RectTransform lastMoveFrom;

        /// <summary>
        /// Marker over the destination square of lastMove, kept in step with lastMoveFrom.
        /// </summary>
        public RectTransform lastMoveTo;

        /// <summary>
        /// The visual indicator which has following states and use events to trigger the piece move: 
        /// - Selected piece -- AABB_MovingToEmpty.
        /// - Selected piece -- AABB_MovingToPiece.
        /// </summary>
        public Animator selectedMove;

        /// <summary>
        /// Prefab using for instantiating all pieces.
        /// This piece will use the sprite by name (2 character -- color and rank) in piece set.
        /// </summary>
        public GameObject prefabPiece;

        /// <summary>
        /// Prefab using for instantiating the green move marker (green or dark red dot).
        /// </summary>
        public GameObject prefabMove;

        /// <summary>
        /// Visual indicator for all piece using settings.
        /// </summary>
        public GameCoUpArea coupArea;

        /// <summary>
        /// The set of Black pieces.
        /// This set contains all required sprites for Black pieces in the game. Please check GamePieceSet for more information.
        /// We will use the object name (2 char -- color + rank) to get the sprite. E.g Black General is "NT".
        /// The color of the object name is for both the exact sprite and its color.
        /// S stands for Spain (yellow) piece.
        /// </summary>
        public GamePieceSet blackSet;

        /// <summary>
        /// The set of Red pieces.
        /// This set contains all required sprites for Red pieces in the game. Please check GamePieceSet for more information.
        /// We will use the object name (2 char -- color + rank) to get the sprite. E.g Red General is "DT".
        /// The color of the object name is only for the move container when a red piece is selected.
        /// </summary>
        public GamePieceSet redSet;

        /// <summary>
        /// Timing for piece slides and captured-piece shrinks; see CalculateMoveTime.
        /// </summary>
        public AnimationSettings animations;

        /// <summary>
        /// Piece whose legal moves are currently shown, or null when nothing is selected.
        /// </summary>
        private GameBoardPiece selectedPiece;

        /// <summary>
        /// Found once per UpdateStates so Check and MakeMove can set or clear its danger mark
        /// without searching. It is null if the board has no black general.
        /// </summary>
        private GameBoardPiece blackGeneral;

        private GameBoardPiece redGeneral;

        /// <summary>
        /// The move request by user action or server sync.
        /// If it's null, then we are not waiting anything or the game is over.
        /// </summary>
        private BoardMoveStatus pendingMove;

        /// <summary>
        /// The match Move for GameState.LastMove.
        /// </summary>
        private BoardMove lastMove;

        /// <summary>
        /// Pieces the selected piece can capture, kept so ClearMoves can remove their danger marks.
        /// This includes targets left unmarked because the capture is GotChecked.
        /// </summary>
        private List<GameBoardPiece> canTakePieces = new List<GameBoardPiece>();

        /// <summary>
        /// Live piece views, reordered by UpdatePieceLayers. A captured piece leaves this list once
        /// the mover's slide finishes.
        /// </summary>
        private List<GameBoardPiece> boardPieces = new List<GameBoardPiece>();

        /// <summary>
        /// Captured piece views, searched by RevealPiece when a piece is no longer among the live
        /// ones.
        /// </summary>
        private List<GameBoardPiece> deadPieces = new List<GameBoardPiece>();

        /// <summary>
        /// Move Request Process
        /// </summary>
        private List<BoardMoveStatus> moves = new List<BoardMoveStatus>();

        /// <summary>
        /// Set up when u request a move.
        /// </summary>
        private DateTime movePendingFrom = DateTime.MinValue;

        /// <summary>
        /// After this seconds if we dont get move received signal, we will retry the move.
        /// </summary>
        private float RETRY_MOVE_TIME = 2.00f;

        /// <summary>
        /// Carries the chosen move out of the board. It is raised again on every retry from
        /// FixedUpdate.
        /// </summary>
        public event Action<BoardMove> MoveRequested;

        /// <summary>
        /// Must be assigned before the first FixedUpdate, which reads it on every physics step.
        /// </summary>
        public GameState GameState
        {
            get;
            set;
        }

        /// <summary>
        /// Resends pendingMove once more than RETRY_MOVE_TIME seconds have passed and no MOVE_PIECE
        /// event is still queued in Globals.Net.Out. RequestMove restamps movePendingFrom, so with
        /// the 2 second setting an unanswered request is resent about every 2 seconds while the
        /// game is playing.
        /// </summary>
        private void FixedUpdate()
        {
            if (this.GameState.IsPlaying() == true)
            {
                if (this.pendingMove != null)
                {
                    if (DateTime.Now.Subtract(this.movePendingFrom).TotalSeconds > RETRY_MOVE_TIME && Globals.Net.Out.HasEvent(API.ApiEventTypes.MOVE_PIECE) == false)
                    {
                        this.RequestMove(this.pendingMove);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the whole view from GameState. It drops any pending request, recreates one
        /// piece view per board piece with its click handler, restacks them, finds both generals,
        /// refills the reveal area, redraws the last-move markers and finally clears selection
        /// markers.
        /// </summary>
        public void UpdateStates()
        {
            this.pendingMove = null;
            this.selectedMove.Hide();
            this.pieceContainer.Clear();
            this.boardPieces.Clear();
            foreach (BoardPiece piece in GameState.Board.GetBoardPieces())
            {
                GameBoardPiece pieceCmp = this.pieceContainer.Create<GameBoardPiece>(this.prefabPiece, true);
                pieceCmp.Data = piece;
                pieceCmp.imgPiece.sprite = this.GetPieceSprite(piece.Piece);
                Button btn = pieceCmp.GetComponent<Button>();
                pieceCmp.OnClick(this, btn, pieceCmp, this.Piece_Click);
                RectTransform rt = pieceCmp.GetComponent<RectTransform>();
                // The position goes through NormalizeBoardPosition inside GetPos, so the same
                // board data is drawn mirrored for the other side.
                rt.AnchorPos(this.GetPos(piece.Position));
                this.boardPieces.Add(pieceCmp);
            }

            this.UpdatePieceLayers();

            // Either lookup yields null when that general is not on the board.
            this.blackGeneral = boardPieces.FirstOrDefault(m => m.Data.Piece.Rank == PieceRanks.General && m.Data.Piece.Color == PieceColors.Black);
            this.redGeneral = boardPieces.FirstOrDefault(m => m.Data.Piece.Rank == PieceRanks.General && m.Data.Piece.Color == PieceColors.Red);

            this.coupArea.Clear();
            this.deadPieces.Clear();

            // Only a seated player in a CoUp game under the CoLat rule sees the opponent's
            // captured pieces. Each gets a view with the off-board position (-1, -1), and the rule
            // label is hidden once at least one is shown.
            if (this.GameState.IsLocalObserver() == false && this.GameState.IsCoUp() && GameState.CoUpRule == CoUpRules.CoLat)
            {
                foreach (Piece piece in GameState.Board.GetDeadPieces(GameState.GetOpponentColor()))
                {
                    GameBoardPiece pieceCmp = this.coupArea.deadPieceContainers.revealArea.gameObject.Create<GameBoardPiece>(this.prefabPiece, true);
                    pieceCmp.Data = new BoardPiece(piece, new BoardPosition(-1, -1));
                    pieceCmp.imgPiece.sprite = this.GetPieceSprite(piece);
                    this.coupArea.deadPieceContainers.Count++;
                }
                this.coupArea.Arrange();

                if (this.coupArea.deadPieceContainers.Count > 0)
                {
                    this.coupArea.lblCoUpRule.Hide();
                }
            }

            if (this.GameState.LastMove != null)
            {
                // The server's last move is rebuilt as a BoardMove against the current board so
                // ShowLastMove can place its markers.
                this.lastMove = this.ConvertMove(this.GameState.LastMove);
            }
            else
            {
                this.lastMove = null;
            }
            this.ShowLastMove();
            this.ClearMoves();
        }

        /// <summary>
        /// Sorts live pieces by their on-screen row and moves each to the end of its sibling list
        /// in that order, so a piece on a lower row is drawn over the pieces above it. For example,
        /// rows 3, 0 and 7 end up drawn in the order 0, 3, 7, with row 7 on top.
        /// </summary>
        private void UpdatePieceLayers()
        {
            this.boardPieces = this.boardPieces.OrderBy(m => this.GetPieceLayerIndex(m.Data.Position)).ToList();

            foreach (var p in this.boardPieces)
            {
                this.BringPieceToTop(p);
            }
        }

        /// <summary>
        /// Ignores taps unless the game is playing, no request is pending, the piece is alive and
        /// the local player may move. A tapped piece on a target square of the current selection
        /// becomes a capture request. Otherwise, tapping the selected piece deselects it, and
        /// tapping any local-colour piece switches the selection to it. Opponent pieces that are
        /// not targets do nothing.
        /// </summary>
        private void Piece_Click(GameBoardPiece p)
        {
            if (this.GameState.IsPlaying() == false)
            {
                return;
            }

            if (this.pendingMove != null)
            {
                return;
            }

            if (p.Data.IsDead == true)
            {
                return;
            }

            if (this.GameState.CanLocalMakeMove() == false)
            {
                return;
            }

            BoardMoveStatus move = this.GetMove(p.Data.Position);

            if (move != null)
            {
                // A capture that would leave the mover's own general exposed is refused with a
                // toast instead of being sent.
                if (move.GotChecked == true)
                {
                    UI.Toast("Bạn không thể đi nước này vì sẽ làm mất tướng.");
                    return;
                }

                this.RequestMoveToPiece(move, p);
                return;
            }

            if (p == this.selectedPiece)
            {
                this.DeselectPiece();
                return;
            }

            if (this.GameState.IsLocalColor(p.Data.Piece.Color) == true)
            {
                this.DeselectPiece();
                this.SelectPiece(p);
            }
        }


        /// <summary>
        /// Sends a move to an empty square. The tapped marker is kept while the others are cleared.
        /// The selectedMove indicator is sized to 27.8 and placed on the target square before its
        /// move-to-empty trigger fires.
        /// </summary>
        private void RequestMoveToEmpty(BoardMoveStatus move, Component target)
        {
            if (this.pendingMove != null)
            {
                return;
            }

            this.HideLastMove();
            ClearMoves(null, target);
            this.RequestMove(move);

            RectTransform rt = this.selectedMove.GetComponent<RectTransform>();
            rt.Width(27.8f);
            rt.Height(27.8f);
            rt.AnchorPos(this.GetPos(move.To.Position));

            this.selectedMove.Show();
            this.selectedMove.SetTrigger("move-to-empty"); // AABB_MovingToEmpty
        }

        /// <summary>
        /// Records the request and its time before raising MoveRequested, so FixedUpdate measures
        /// the retry delay from this send.
        /// </summary>
        private void RequestMove(BoardMoveStatus move)
        {
            this.pendingMove = move;
            this.movePendingFrom = DateTime.Now;
            MoveRequested.Raise(move);
        }

        /// <summary>
        /// Sends a capture. The target piece keeps its danger mark through ClearMoves, and the
        /// indicator is sized to 75 over the target square with the move-to-piece trigger.
        /// </summary>
        private void RequestMoveToPiece(BoardMoveStatus move, Component target)
        {
            if (this.pendingMove != null)
            {
                return;
            }

            this.HideLastMove();
            ClearMoves(target, null);
            this.RequestMove(move);

            RectTransform rt = this.selectedMove.GetComponent<RectTransform>();
            rt.Width(75f);
            rt.Height(75f);
            rt.AnchorPos(this.GetPos(move.To.Position));

            this.selectedMove.Show();
            this.selectedMove.SetTrigger("move-to-piece"); // AABB_MovingToPiece
        }

        /// <summary>
        /// ShowMoves wires this handler to each empty-square marker. It applies the same playing,
        /// pending and GotChecked checks as Piece_Click before requesting the move.
        /// </summary>
        private void Move_Click(BoardMoveStatus move, Component target)
        {
            if (this.GameState.IsPlaying() == false)
            {
                return;
            }

            if (this.pendingMove != null)
            {
                return;
            }

            if (move.GotChecked == true)
            {
                UI.Toast("Bạn không thể đi nước này vì sẽ làm mất tướng.");
                return;
            }

            this.RequestMoveToEmpty(move, target);
        }

        /// <summary>
        /// Does nothing without a selection. Restacking after Deselect returns the raised piece to
        /// its row order.
        /// </summary>
        private void DeselectPiece()
        {
            if (this.selectedPiece == null)
            {
                return;
            }

            this.selectedPiece.Deselect();
            this.UpdatePieceLayers();
            ClearMoves();
            this.selectedPiece = null;
        }

        /// <summary>
        /// Piece_Click deselects before calling this, so only one piece carries the selected state.
        /// The piece is raised above all others while selected.
        /// </summary>
        private void SelectPiece(GameBoardPiece p)
        {
            this.selectedPiece = p;
            this.selectedPiece.Select();
            this.BringPieceToTop(this.selectedPiece);
            this.ShowMoves(p);
        }

        /// <summary>
        /// keepMove survives the marker wipe and keepPiece keeps its danger mark, so the chosen
        /// target stays visible while the request is pending. Both the capture list and the move
        /// list are emptied, so GetMove returns null until a new selection is made.
        /// </summary>
        private void ClearMoves(Component keepPiece = null, Component keepMove = null)
        {
            if (keepMove != null)
            {
                this.moveContainer.Clear(keepMove.gameObject);
            }
            else
            {
                this.moveContainer.Clear();
            }
            foreach (GameBoardPiece p in this.canTakePieces)
            {
                if (keepPiece == p)
                {
                    continue;
                }
                p.ClearDanger();
            }
            this.canTakePieces.Clear();
            this.moves.Clear();
        }

        /// <summary>
        /// Replaces moves with every move GameState.Board.GetAllMoves gives for the piece. Occupied
        /// targets are marked in danger unless the move is GotChecked, and all of them are tracked
        /// in canTakePieces. Each empty target gets a marker whose animator and first child are
        /// enabled only when the move does not expose the general, and whose click goes to
        /// Move_Click.
        /// </summary>
        private void ShowMoves(GameBoardPiece p)
        {
            this.moves = this.GameState.Board.GetAllMoves(p.Data).ToList();
            foreach (BoardMoveStatus m in this.moves)
            {
                if (m.To.Piece != null) // Original "Marker_AttackingPiece"
                {
                    GameBoardPiece c = this.GetBoardPiece(m.To.Piece);
                    if (m.GotChecked == false)
                    {
                        c.MarkDanger();
                    }
                    this.canTakePieces.Add(c);
                }
                else
                {
                    RectTransform mk = this.moveContainer.Create<RectTransform>(this.prefabMove, false);
                    mk.AnchorPos(this.GetPos(m.To.Position));

                    if (m.GotChecked)
                    {
                        mk.GetComponent<Animator>().enabled = false; // Hack for g dots
                        mk.GetChild(0).Hide();
                        mk.Show();
                    }
                    else
                    {
                        mk.GetComponent<Animator>().enabled = true; // Hack for g dots
                        mk.GetChild(0).Show();
                        mk.Show();
                    }

                    mk.OnClick(this, mk, m, this.Move_Click);
                }
            }
        }

        /// <summary>
        /// Returns null when no live view holds the piece, for example after it was captured.
        /// </summary>
        private GameBoardPiece GetBoardPiece(Piece p)
        {
            return this.boardPieces.FirstOrDefault(m => m.Data.Piece == p);
        }

        private GameBoardPiece GetDeadPiece(Piece p)
        {
            return this.deadPieces.FirstOrDefault(m => m.Data.Piece == p);
        }

        /// <summary>
        /// Finds the shown move whose destination matches. Piece_Click uses it to tell a capture
        /// tap from a selection tap.
        /// </summary>
        private BoardMoveStatus GetMove(BoardPosition p)
        {
            return this.moves.FirstOrDefault(m => m.To.Position == p);
        }

        /// <summary>
        /// Red piece will use dark red shadow for honor.
        /// Black piece will use strong black shadow.
        /// </summary>
        private Sprite GetPieceSprite(Piece p)
        {
            // Any colour other than black takes its sprite from redSet.
            if (p.Color == PieceColors.Black)
            {
                return this.blackSet.Get(p);
            }

            return this.redSet.Get(p);
        }

        /// <summary>
        /// Maps a board square to an anchored position inside boardArea. After normalizing, the
        /// column picks x from colPos and the row picks a downward y from rowPos. For example,
        /// column 2, row 1 on an unreversed board gives (138, -67.5). Columns must be 0 to 8 and
        /// rows 0 to 9, so the off-board (-1, -1) position must not be passed here.
        /// </summary>
        private Vector2 GetPos(BoardPosition p)
        {
            float[] colPos = new float[]
            {
                0,
                69f,
                138f,
                208f,
                277.5f,
                347f,
                416.5f,
                486f,
                556f
            };

            float[] rowPos = new float[]
            {
                0,
                67.5f,
                137f,
                207f,
                276.5f,
                346f,
                415.5f,
                485f,
                554.5f,
                624f
            };

            p = this.NormalizeBoardPosition(p);
            return new Vector2(colPos[p.Col], -rowPos[p.Row]);
        }

        /// <summary>
        /// Observers see the data unreversed when the owner moves first, and players when they
        /// themselves move first. Every other case goes through Board.ReversePos.
        /// </summary>
        private BoardPosition NormalizeBoardPosition(BoardPosition p)
        {
            if (this.GameState.IsLocalObserver() == true)
            {
                if (this.GameState.IsOwnerMoveFirst() == true)
                {
                    return p;
                }

                return Board.ReversePos(p);
            }
            else
            {
                if (this.GameState.IsLocalMoveFirst() == true)
                {
                    return p;
                }

                return Board.ReversePos(p);
            }
        }

        /// <summary>
        /// Looks among live pieces first, then captured ones. With QuickReveal the sprite updates
        /// at once. Otherwise it updates only when no transition is running on the piece and the
        /// piece is alive, leaving animated pieces to DelayReveal.
        /// </summary>
        public void RevealPiece(Piece piece)
        {
            GameBoardPiece c = this.GetBoardPiece(piece);

            if (c == null)
            {
                c = this.GetDeadPiece(piece);
            }

            if (Globals.Settings.QuickReveal == true)
            {
                if (c != null)
                {
                    c.imgPiece.sprite = this.GetPieceSprite(piece);
                }
                return;
            }

            if (c != null)
            {
                if (Transitions.IsRunning(c) == false)
                {
                    if (c.Data.IsDead == false)
                    {
                        c.imgPiece.sprite = this.GetPieceSprite(piece);
                    }
                }
            }
        }

        /// <summary>
        /// Marks the general of the side opposite the checking player's colour: a black checker
        /// flags the red general, and any other colour flags the black one.
        /// </summary>
        public void Check(TablePlayer player)
        {
            PieceColors color = this.GameState.GetPlayerColor(player);
            if (color == PieceColors.Black)
            {
                this.redGeneral.MarkDanger();
                return;
            }
            this.blackGeneral.MarkDanger();
        }

        /// <summary>
        /// Shows checkmate with the same danger mark as a check.
        /// </summary>
        public void Checkmate(TablePlayer player)
        {
            this.Check(player);
        }

        /// <summary>
        /// Applies a move by clearing the selection, the pending request and the general marks,
        /// updating piece data at once, then sliding the mover and, for captures, sending the
        /// captured piece off the board. Data changes first so later GetBoardPiece and GetPos calls
        /// see the new state. A move whose origin has no live view is logged and ignored.
        /// </summary>
        public void MakeMove(BoardMove move)
        {
            this.lastMove = move;
            this.pendingMove = null;
            this.DeselectPiece();

            if (this.blackGeneral != null)
            {
                this.blackGeneral.ClearDanger();
            }

            if (this.redGeneral != null)
            {
                this.redGeneral.ClearDanger();
            }

            GameBoardPiece fromPiece = this.GetBoardPiece(move.From.Piece);
            if (fromPiece == null)
            {
                Debug.LogError("Invalid move.");
                return;
            }

            fromPiece.Data.Position = move.To.Position;

            GameBoardPiece toPiece = move.To.Piece != null ? this.GetBoardPiece(move.To.Piece) : null;
            if (toPiece != null)
            {
                toPiece.Data.Position = new BoardPosition(-1, -1);
            }

            // Both the reveal choice and the captured piece's destination are computed now, before
            // the slide starts.
            bool shouldReveal = this.ShouldReveal(toPiece);
            Vector2 toPiecePos = this.GetDeadPiecePos(toPiece, shouldReveal);

            this.HideLastMove();
            this.BringPieceToTop(fromPiece);

            // Check moves play neither sound here. Captures play the capture sound and all other
            // moves play the move sound.
            if (move.IsCheckMove == true)
            {

            }
            else if (move.IsCaptureMove == true)
            {
                Globals.Audio.PieceCapture();
            }
            else
            {
                Globals.Audio.PieceMove();
            }

            selectedMove.Hide();

            float time = this.CalculateMoveTime(fromPiece.gameObject, this.GetPos(move.To.Position));
            // After the slide, the mover is revealed, the pieces are restacked and the new last
            // move is shown. A captured piece then moves from the live list to the dead list and
            // is stacked just under the mover before it slides away.
            fromPiece.gameObject.MoveTo(this.GetPos(move.To.Position), time, this.animations.moveCurve, 0, () =>
            {
                this.DelayReveal(fromPiece);
                this.UpdatePieceLayers();
                this.ShowLastMove();

                if (toPiece != null)
                {
                    toPiece.ClearDanger();
                    this.boardPieces.Remove(toPiece);
                    this.deadPieces.Add(toPiece);
                    toPiece.Data.Position = new BoardPosition(-1, -1);
                    this.BringPieceToTop(toPiece);
                    this.BringPieceToTop(fromPiece);

                    // The reveal area is prepared before the captured piece starts sliding, and
                    // receives the piece when the slide ends.
                    if (shouldReveal == true)
                    {
                        this.coupArea.PreArrange();
                    }

                    RectTransform toPieceRT = toPiece.GetComponent<RectTransform>();
                    toPiece.gameObject.MoveTo(toPiecePos, this.CalculateMoveTime(toPiece.gameObject, toPiecePos), this.animations.moveCurve, 0, () =>
                    {
                        if (shouldReveal == true)
                        {
                            this.DelayReveal(toPiece);
                            this.coupArea.Add(toPieceRT.gameObject);
                        }
                    });

                    if (shouldReveal == true)
                    {
                        // A revealed capture shrinks from scale 1 to 0.75 over moveTime. At curve
                        // value 0.5 the scale is 1 + (0.75 - 1) × 0.5 = 0.875.
                        AnimationCurve curve = this.animations.moveCurve;

                        Transitions.Transit<float>(toPiece.gameObject, 1f, 0.75f, this.animations.moveTime, (t, v) =>
                        {
                            float a = t.GetFrom<float>();
                            float b = t.GetTo<float>();
                            float x = a + ((b - a) * v);
                            toPieceRT.localScale = new Vector3(x, x, 1);
                        }, curve);
                    }
                    else
                    {
                        // A capture that is not revealed shrinks to 0.5, then runs
                        // Transitions.FadeOut, and its object is destroyed when the fade finishes.
                        AnimationCurve curve = this.animations.moveCurve;

                        Action OnDone = () =>
                        {
                            Action OnDone2 = () =>
                            {
                                GameObject.Destroy(toPiece.gameObject);
                            };

                            Transitions.FadeOut(toPiece.gameObject, 0.25f, null, 0.5f, OnDone2, false);
                        };

                        Transitions.Transit<float>(toPiece.gameObject, 1f, 0.5f, this.animations.moveTime, (t, v) =>
                        {
                            float a = t.GetFrom<float>();
                            float b = t.GetTo<float>();
                            float x = a + ((b - a) * v);
                            toPieceRT.localScale = new Vector3(x, x, 1);
                        }, curve, 0, OnDone);
                    }
                }
            });
        }

        /// <summary>
        /// With QuickReveal the sprite is set at once; otherwise a coroutine sets it after 0.25
        /// seconds.
        /// </summary>
        private void DelayReveal(GameBoardPiece p)
        {
            if (Globals.Settings.QuickReveal == true)
            {
                p.imgPiece.sprite = this.GetPieceSprite(p.Data.Piece);
                return;
            }

            this.StartCoroutine(this.DelayReveal(p, 0.25f));
        }

        IEnumerator DelayReveal(GameBoardPiece p, float delay)
        {
            yield return new WaitForSeconds(delay);
            p.imgPiece.sprite = this.GetPieceSprite(p.Data.Piece);
            yield break;
        }

        /// <summary>
        /// Scales moveTime by the square root of the distance as a fraction of
        /// Globals.CANVAS_HEIGHT, so long slides take less than proportionally longer. With
        /// moveTime 1, a slide of a quarter of the canvas height takes sqrt(0.25) = 0.5 seconds.
        /// Any result below minMoveTime is raised to it.
        /// </summary>
        private float CalculateMoveTime(GameObject target, Vector2 toPos)
        {
            Vector2 fromPos = target.GetComponent<RectTransform>().AnchorPos();
            Vector2 distPos = toPos - fromPos;

            float time = this.animations.moveTime * Mathf.Sqrt(distPos.magnitude / Globals.CANVAS_HEIGHT);

            if (time < this.animations.minMoveTime)
            {
                time = this.animations.minMoveTime;
            }
            return time;
        }

        private void HideLastMove()
        {
            this.lastMoveFrom.Hide();
            this.lastMoveTo.Hide();
        }

        /// <summary>
        /// Hides both markers when there is no last move; otherwise places them on its origin and
        /// destination.
        /// </summary>
        private void ShowLastMove()
        {
            if (this.lastMove == null)
            {
                this.HideLastMove();
                return;
            }

            this.lastMoveFrom.AnchorPos(this.GetPos(this.lastMove.From.Position));
            this.lastMoveFrom.Show();

            this.lastMoveTo.AnchorPos(this.GetPos(this.lastMove.To.Position));
            this.lastMoveTo.Show();
        }

        /// <summary>
        /// Server rows pass through Board.ReverseRow while columns are used as given. Each square
        /// is looked up on the current board to build the BoardMove.
        /// </summary>
        private BoardMove ConvertMove(API.ServerData.TableSyncData.Move move)
        {
            return new BoardMove(
                this.GameState.Board.GetBoardPieceAt(new BoardPosition(Board.ReverseRow(move.FromRow), move.FromCol)),
                this.GameState.Board.GetBoardPieceAt(new BoardPosition(Board.ReverseRow(move.ToRow), move.ToCol)));
        }

        /// <summary>
        /// True only for a captured piece in a CoUp game using the CoLat rule, when the local user
        /// is a player and the piece is the opponent's.
        /// </summary>
        private bool ShouldReveal(GameBoardPiece p)
        {
            if (p == null)
            {
                return false;
            }

            if (this.GameState.GameId != GameIds.CoUp)
            {
                return false;
            }

            if (this.GameState.CoUpRule != CoUpRules.CoLat)
            {
                return false;
            }

            if (this.GameState.IsLocalObserver())
            {
                return false;
            }

            if (p.Data.Piece.Color == this.GameState.GetLocalPlayerColor())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the zero vector when nothing was captured. Revealed pieces go to the reveal
        /// area. Otherwise a piece of the left player's colour heads to the right container and any
        /// other piece to the left one.
        /// </summary>
        private Vector2 GetDeadPiecePos(GameBoardPiece piece, bool shouldReveal)
        {
            Vector2 pos = new Vector2();

            if (piece == null)
            {
                return pos;
            }

            if (shouldReveal)
            {
                pos = coupArea.GetBoardRevealPos();
            }
            else
            {
                if (this.GameState.GetPlayerColor(this.GameState.GetLeftPlayer()) == piece.Data.Piece.Color)
                {
                    pos = coupArea.deadPieceContainers.rightPlayer.anchoredPosition;
                }
                else
                {
                    pos = coupArea.deadPieceContainers.leftPlayer.anchoredPosition;
                }
            }

            return pos;
        }

        /// <summary>
        /// Later siblings draw over earlier ones in a UI hierarchy, so this puts the piece above
        /// the rest.
        /// </summary>
        private void BringPieceToTop(GameBoardPiece p)
        {
            p.transform.SetAsLastSibling();
        }

        /// <summary>
        /// The layer is the row after normalizing, so stacking follows what the viewer sees.
        /// </summary>
        private int GetPieceLayerIndex(BoardPosition pos)
        {
            return this.NormalizeBoardPosition(pos).Row;
        }

        /// <summary>
        /// Drops the selection, markers, indicator and pending request, which also stops
        /// FixedUpdate from resending.
        /// </summary>
        public void ClearMove()
        {
            this.DeselectPiece();
            this.ClearMoves();
            this.selectedMove.Hide();
            this.pendingMove = null;
        }

        /// <summary>
        /// Serializable so it can be edited on the component. moveTime is the slide time for a
        /// distance of one full CANVAS_HEIGHT, and minMoveTime is the floor for short slides.
        /// </summary>
        [Serializable]
        public class AnimationSettings
        {
            public AnimationCurve moveCurve;

            public float moveTime = 1f;

            public float minMoveTime = 0.1f;
        }
    }
}
