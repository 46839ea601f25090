using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.API.ServerData;

namespace Assets.Scripts.GameLogic.Xiangqi
{
    /// <summary>
    /// The Cờ Tướng / Cờ Úp board: 9 columns, 10 rows, row 0 at the top. Red (BOTTOM_COLOR) starts on rows 6..9,
    /// Black (TOP_COLOR) on rows 0..3. The server counts rows from the other end: convert them with ReverseRow.
    /// </summary>
    public class Board
    {
        public const PieceColors TOP_COLOR = PieceColors.Black;

        public const PieceColors BOTTOM_COLOR = PieceColors.Red;

        private const int ROWS = 10;

        private const int COLS = 9;

        /// <summary>
        /// The starting squares by piece index, for Red (index 0..15, board rows); Black's index 16..31 take the same
        /// columns on the mirrored rows.
        /// </summary>
        private static readonly PieceRanks[] START_RANKS =
        {
            PieceRanks.General,
            PieceRanks.Advisor, PieceRanks.Advisor,
            PieceRanks.Elephant, PieceRanks.Elephant,
            PieceRanks.Horse, PieceRanks.Horse,
            PieceRanks.Chariot, PieceRanks.Chariot,
            PieceRanks.Canon, PieceRanks.Canon,
            PieceRanks.Soldier, PieceRanks.Soldier, PieceRanks.Soldier, PieceRanks.Soldier, PieceRanks.Soldier
        };

        private static readonly int[] START_COLS = { 4, 3, 5, 2, 6, 1, 7, 0, 8, 1, 7, 0, 2, 4, 6, 8 };

        private static readonly int[] START_ROWS = { 9, 9, 9, 9, 9, 9, 9, 9, 9, 7, 7, 6, 6, 6, 6, 6 };

        private static readonly int[][] ORTHOGONAL = { new[] { -1, 0 }, new[] { 1, 0 }, new[] { 0, -1 }, new[] { 0, 1 } };

        private static readonly int[][] DIAGONAL = { new[] { -1, -1 }, new[] { -1, 1 }, new[] { 1, -1 }, new[] { 1, 1 } };

        private readonly bool isCoTuong;

        private readonly Piece[] pieces = new Piece[32];

        private readonly List<BoardPiece> cells = new List<BoardPiece>();

        private readonly List<Piece> prisoners = new List<Piece>();

        /// <summary>
        /// Occurs when a move given to MakeMove breaks the rules (the board is out of step with the server).
        /// </summary>
        public event Action ViolateRule;

        /// <summary>
        /// The board of a Cờ Tướng game (all pieces face up) or else of a Cờ Úp game, set up for a new game.
        /// </summary>
        public Board(bool isCoTuong)
        {
            this.isCoTuong = isCoTuong;
            if (isCoTuong)
            {
                Reset();
            }
            else
            {
                ResetUnrevealed();
            }
        }

        /// <summary>
        /// The side to move.
        /// </summary>
        public PieceColors CurrentTurn { get; set; }

        /// <summary>
        /// Converts a row between the board and the server, whose rows are mirrored.
        /// </summary>
        public static int ReverseRow(int row)
        {
            return ROWS - 1 - row;
        }

        /// <summary>
        /// The same square seen from the other side of the board.
        /// </summary>
        public static BoardPosition ReversePos(BoardPosition p)
        {
            return new BoardPosition(ROWS - 1 - p.Row, COLS - 1 - p.Col);
        }

        /// <summary>
        /// The piece at the given index of the server's piece list; its real rank is the given type.
        /// </summary>
        public Piece ParsePiece(byte index, TableSyncData.Piece data)
        {
            var piece = NewPiece(index);
            piece.TrueRank = (PieceRanks)data.Type;
            return piece;
        }

        /// <summary>
        /// Sets up the Cờ Tướng opening, every piece face up.
        /// </summary>
        public void Reset()
        {
            Setup(true);
        }

        /// <summary>
        /// Sets up the Cờ Úp opening: every piece but the generals face down on the standard squares.
        /// </summary>
        public void ResetUnrevealed()
        {
            Setup(false);
        }

        /// <summary>
        /// Loads a position: the pieces on the board and the captured ones.
        /// </summary>
        public void Reset(BoardPiece[] onBoard, Piece[] prisoners)
        {
            Array.Clear(pieces, 0, pieces.Length);
            cells.Clear();
            cells.AddRange(onBoard);
            this.prisoners.Clear();
            this.prisoners.AddRange(prisoners);

            foreach (var cell in onBoard)
            {
                pieces[cell.Piece.Index] = cell.Piece;
            }

            foreach (var piece in prisoners)
            {
                pieces[piece.Index] = piece;
            }
        }

        /// <summary>
        /// The pieces on the board.
        /// </summary>
        public IEnumerable<BoardPiece> GetBoardPieces()
        {
            return cells;
        }

        /// <summary>
        /// The captured pieces of the given colour, in the order they were taken.
        /// </summary>
        public IEnumerable<Piece> GetDeadPieces(PieceColors color)
        {
            return prisoners.Where(p => p.Color == color);
        }

        /// <summary>
        /// The cell at the given square; its Piece is null when the square is empty.
        /// </summary>
        public BoardPiece GetBoardPieceAt(BoardPosition position)
        {
            return cells.FirstOrDefault(c => c.Position == position) ?? new BoardPiece(null, position);
        }

        /// <summary>
        /// Every move of the piece, including those that would leave its own general in check (flagged GotChecked).
        /// </summary>
        public IEnumerable<BoardMoveStatus> GetAllMoves(BoardPiece boardPiece)
        {
            var moves = new List<BoardMoveStatus>();
            if (boardPiece.IsDead)
            {
                return moves;
            }

            var grid = GetGrid();
            var from = boardPiece.Position;
            foreach (var to in GetTargets(grid, from))
            {
                var next = (Piece[,])grid.Clone();
                next[to.Row, to.Col] = next[from.Row, from.Col];
                next[from.Row, from.Col] = null;

                moves.Add(new BoardMoveStatus(new BoardPiece(boardPiece.Piece, from), new BoardPiece(grid[to.Row, to.Col], to))
                {
                    GotChecked = IsInCheck(next, boardPiece.Piece.Color)
                });
            }

            return moves;
        }

        /// <summary>
        /// Plays a move and passes the turn. With validate, a move that is not a legal move of the side to move
        /// is refused: ViolateRule is raised and null returned.
        /// </summary>
        public BoardMove MakeMove(BoardPosition from, BoardPosition to, bool validate)
        {
            var cell = cells.FirstOrDefault(c => c.Position == from);
            if (cell == null || (validate && !IsLegal(cell, to)))
            {
                if (ViolateRule != null)
                {
                    ViolateRule();
                }
                return null;
            }

            var captured = cells.FirstOrDefault(c => c.Position == to);
            if (captured != null)
            {
                cells.Remove(captured);
                captured.Position = new BoardPosition(-1, -1);
                prisoners.Add(captured.Piece);
            }

            cell.Position = to;
            CurrentTurn = cell.Piece.Color == PieceColors.Red ? PieceColors.Black : PieceColors.Red;

            return new BoardMove(new BoardPiece(cell.Piece, from), new BoardPiece(captured == null ? null : captured.Piece, to))
            {
                IsCaptureMove = captured != null,
                IsCheckMove = IsInCheck(GetGrid(), CurrentTurn)
            };
        }

        /// <summary>
        /// Turns the piece of the given index face up with its real rank.
        /// </summary>
        public Piece Reveal(RealTypeData data)
        {
            var piece = pieces[data.PieceIndex];
            piece.TrueRank = (PieceRanks)data.PieceType;
            piece.Revealed = true;
            return piece;
        }

        /// <summary>
        /// Whether the general of the given colour is in check as the pieces stand now (a revealed piece with its real rank).
        /// </summary>
        public bool IsInCheck(PieceColors color)
        {
            return IsInCheck(GetGrid(), color);
        }

        private void Setup(bool revealed)
        {
            var onBoard = new BoardPiece[pieces.Length];
            for (byte i = 0; i < onBoard.Length; i++)
            {
                var piece = NewPiece(i);
                piece.Revealed = revealed || piece.PosRank == PieceRanks.General;

                int row = START_ROWS[i % 16];
                onBoard[i] = new BoardPiece(piece, new BoardPosition(i < 16 ? row : ReverseRow(row), START_COLS[i % 16]));
            }

            Reset(onBoard, new Piece[0]);
            CurrentTurn = PieceColors.Red;
        }

        private static Piece NewPiece(byte index)
        {
            return new Piece(index, index < 16 ? PieceColors.Red : PieceColors.Black, START_RANKS[index % 16]);
        }

        private bool IsLegal(BoardPiece cell, BoardPosition to)
        {
            return cell.Piece.Color == CurrentTurn && GetAllMoves(cell).Any(m => m.To.Position == to && !m.GotChecked);
        }

        private Piece[,] GetGrid()
        {
            var grid = new Piece[ROWS, COLS];
            foreach (var cell in cells)
            {
                grid[cell.Position.Row, cell.Position.Col] = cell.Piece;
            }
            return grid;
        }

        /// <summary>
        /// Whether the general of the given colour is attacked, or faces the other general on an open file.
        /// </summary>
        private bool IsInCheck(Piece[,] grid, PieceColors color)
        {
            BoardPosition? general = null;
            BoardPosition? otherGeneral = null;
            for (int r = 0; r < ROWS; r++)
            {
                for (int c = 0; c < COLS; c++)
                {
                    var p = grid[r, c];
                    if (p != null && p.Rank == PieceRanks.General)
                    {
                        if (p.Color == color)
                        {
                            general = new BoardPosition(r, c);
                        }
                        else
                        {
                            otherGeneral = new BoardPosition(r, c);
                        }
                    }
                }
            }

            if (general == null)
            {
                return false;
            }

            var g = general.Value;
            if (otherGeneral != null && otherGeneral.Value.Col == g.Col)
            {
                int step = otherGeneral.Value.Row > g.Row ? 1 : -1;
                int r = g.Row + step;
                while (r != otherGeneral.Value.Row && grid[r, g.Col] == null)
                {
                    r += step;
                }
                if (r == otherGeneral.Value.Row)
                {
                    return true;
                }
            }

            for (int r = 0; r < ROWS; r++)
            {
                for (int c = 0; c < COLS; c++)
                {
                    var p = grid[r, c];
                    if (p != null && p.Color != color && GetTargets(grid, new BoardPosition(r, c)).Contains(g))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// The squares the piece on the given square can move to (empty or holding an opponent's piece),
        /// without regard to its own general.
        /// </summary>
        private List<BoardPosition> GetTargets(Piece[,] grid, BoardPosition from)
        {
            var targets = new List<BoardPosition>();
            var piece = grid[from.Row, from.Col];
            int r = from.Row;
            int c = from.Col;

            // In Cờ Úp a face-up advisor or elephant may leave the palace and cross the river.
            bool free = !isCoTuong && piece.Revealed;

            switch (piece.Rank)
            {
                case PieceRanks.General:
                    foreach (var d in ORTHOGONAL)
                    {
                        if (InPalace(piece.Color, r + d[0], c + d[1]))
                        {
                            AddTarget(grid, piece, r + d[0], c + d[1], targets);
                        }
                    }
                    break;

                case PieceRanks.Advisor:
                    foreach (var d in DIAGONAL)
                    {
                        if (free || InPalace(piece.Color, r + d[0], c + d[1]))
                        {
                            AddTarget(grid, piece, r + d[0], c + d[1], targets);
                        }
                    }
                    break;

                case PieceRanks.Elephant:
                    foreach (var d in DIAGONAL)
                    {
                        if (IsOnBoard(r + d[0], c + d[1]) && grid[r + d[0], c + d[1]] == null
                            && (free || IsOwnSide(piece.Color, r + 2 * d[0])))
                        {
                            AddTarget(grid, piece, r + 2 * d[0], c + 2 * d[1], targets);
                        }
                    }
                    break;

                case PieceRanks.Horse:
                    foreach (var d in ORTHOGONAL)
                    {
                        if (IsOnBoard(r + d[0], c + d[1]) && grid[r + d[0], c + d[1]] == null)
                        {
                            // Past the free leg, one step further on and one to either side.
                            AddTarget(grid, piece, r + 2 * d[0] + d[1], c + 2 * d[1] + d[0], targets);
                            AddTarget(grid, piece, r + 2 * d[0] - d[1], c + 2 * d[1] - d[0], targets);
                        }
                    }
                    break;

                case PieceRanks.Chariot:
                case PieceRanks.Canon:
                    foreach (var d in ORTHOGONAL)
                    {
                        int tr = r + d[0];
                        int tc = c + d[1];
                        while (IsOnBoard(tr, tc) && grid[tr, tc] == null)
                        {
                            targets.Add(new BoardPosition(tr, tc));
                            tr += d[0];
                            tc += d[1];
                        }

                        if (piece.Rank == PieceRanks.Canon)
                        {
                            // The cannon captures by jumping exactly one piece (the screen).
                            tr += d[0];
                            tc += d[1];
                            while (IsOnBoard(tr, tc) && grid[tr, tc] == null)
                            {
                                tr += d[0];
                                tc += d[1];
                            }
                        }

                        AddTarget(grid, piece, tr, tc, targets, true);
                    }
                    break;

                case PieceRanks.Soldier:
                    AddTarget(grid, piece, r + (piece.Color == BOTTOM_COLOR ? -1 : 1), c, targets);
                    if (!IsOwnSide(piece.Color, r))
                    {
                        AddTarget(grid, piece, r, c - 1, targets);
                        AddTarget(grid, piece, r, c + 1, targets);
                    }
                    break;
            }

            return targets;
        }

        private static void AddTarget(Piece[,] grid, Piece piece, int row, int col, List<BoardPosition> targets, bool captureOnly = false)
        {
            if (!IsOnBoard(row, col))
            {
                return;
            }

            var target = grid[row, col];
            if (target == null ? !captureOnly : target.Color != piece.Color)
            {
                targets.Add(new BoardPosition(row, col));
            }
        }

        private static bool IsOnBoard(int row, int col)
        {
            return row >= 0 && row < ROWS && col >= 0 && col < COLS;
        }

        /// <summary>
        /// Whether the row is on the given side of the river.
        /// </summary>
        private static bool IsOwnSide(PieceColors color, int row)
        {
            return color == BOTTOM_COLOR ? row >= ROWS / 2 : row < ROWS / 2;
        }

        private static bool InPalace(PieceColors color, int row, int col)
        {
            return col >= 3 && col <= 5 && (color == BOTTOM_COLOR ? row >= 7 && row < ROWS : row >= 0 && row <= 2);
        }
    }
}
