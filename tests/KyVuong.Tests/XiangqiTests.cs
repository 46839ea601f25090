/*
 * Checks the Cờ Tướng and Cờ Úp board logic directly, with no client or server. Setup builds a
 * board holding only chosen face-up pieces, and Moves lists a piece's legal destinations as sorted
 * "row,col" text. The tests cover each piece's movement limit, moves that would expose one's own
 * general, MakeMove's capture and turn passing, and Cờ Úp pieces that start face down. Rows run 0
 * to 9, with Red at the bottom, row 9.
 */
using System;
using System.Linq;
using Assets.Scripts.API.ServerData;
using Assets.Scripts.GameLogic.Xiangqi;
using Xunit;

namespace KyVuong.Tests
{
    public class XiangqiTests
    {
        // Piece indexes of the server's list: Red 0..15, Black 16..31 (general, advisors, elephants, horses, chariots, cannons, soldiers).
        private const byte RedGeneral = 0, RedAdvisor = 1, RedElephant = 3, RedHorse = 5, RedChariot = 7, RedCanon = 9, RedSoldier = 11;
        /// <summary>
        /// Black indexes are Red's plus 16: chariot 23 = 16 + 7 and soldier 27 = 16 + 11.
        /// </summary>
        private const byte BlackGeneral = 16, BlackChariot = 23, BlackSoldier = 27;

        /// <summary>
        /// A Cờ Tướng board holding only the given face-up pieces, as a sync loads it.
        /// </summary>
        private static Board Setup(params (byte index, int row, int col)[] placed)
        {
            // The board starts from the opening, and Reset replaces it with only the given pieces;
            // the second argument is an empty array.
            var board = new Board(true);
            board.Reset(placed.Select(p =>
            {
                var piece = board.ParsePiece(p.index, new TableSyncData.Piece());
                // The true rank is set to the rank of the starting square, and the piece is
                // revealed, so it moves as its own rank with nothing hidden.
                piece.TrueRank = piece.PosRank;
                piece.Revealed = true;
                return new BoardPiece(piece, new BoardPosition(p.row, p.col));
            }).ToArray(), new Piece[0]);
            return board;
        }

        /// <summary>
        /// The squares the piece on (row, col) may move to, as "row,col" sorted; moves flagged GotChecked are left out.
        /// </summary>
        private static string Moves(Board board, int row, int col)
        {
            // Rows and columns are single digits, so the ordinal sort orders by row and then by
            // column.
            return string.Join(" ", board.GetAllMoves(board.GetBoardPieceAt(new BoardPosition(row, col)))
                .Where(m => !m.GotChecked)
                .Select(m => m.To.Position.Row + "," + m.To.Position.Col)
                .OrderBy(s => s, StringComparer.Ordinal));
        }

        [Fact]
        public void Opening_PutsRedAtTheBottomAndKnowsPiecesByServerIndex()
        {
            var board = new Board(true);

            // 32 pieces at the opening, with the Red general on (9, 4); ReverseRow mirrors rows,
            // so row 0 maps to 9.
            Assert.Equal(32, board.GetBoardPieces().Count());
            var general = board.GetBoardPieceAt(new BoardPosition(9, 4)).Piece;
            Assert.Equal((PieceColors.Red, PieceRanks.General, RedGeneral), (general.Color, general.Rank, general.Index));
            var canon = board.GetBoardPieceAt(new BoardPosition(2, 7)).Piece;
            // The cannon on (2, 7) is Black index 26 = 16 + 10, the second Black cannon.
            Assert.Equal((PieceColors.Black, PieceRanks.Canon, (byte)26), (canon.Color, canon.Rank, canon.Index));
            Assert.Equal(9, Board.ReverseRow(0));
        }

        // The pieces' moves, each with the limit that applies to it.

        [Fact]
        public void General_StaysInThePalace()
        {
            // From the palace corner (7, 3), the squares (6, 3) and (7, 2) lie outside the palace,
            // leaving (7, 4) and (8, 3).
            Assert.Equal("7,4 8,3", Moves(Setup((RedGeneral, 7, 3), (BlackGeneral, 0, 5)), 7, 3));
        }

        [Fact]
        public void Advisor_MovesDiagonallyInThePalace()
        {
            // From (9, 3) the only diagonal inside the palace is (8, 4).
            Assert.Equal("8,4", Moves(Setup((RedAdvisor, 9, 3), (RedGeneral, 9, 5), (BlackGeneral, 0, 3)), 9, 3));
        }

        [Fact]
        public void Elephant_DoesNotCrossTheRiverAndIsStoppedByItsEye()
        {
            var board = Setup((RedElephant, 5, 2), (RedSoldier, 6, 3), (RedGeneral, 9, 4), (BlackGeneral, 0, 3));

            // (3, 0) and (3, 4) lie across the river, and (7, 4) is blocked by the soldier on the
            // eye (6, 3), which leaves (7, 0).
            Assert.Equal("7,0", Moves(board, 5, 2));
        }

        [Fact]
        public void Horse_IsStoppedByItsLeg()
        {
            var board = Setup((RedHorse, 9, 1), (RedSoldier, 8, 1), (RedGeneral, 9, 4), (BlackGeneral, 0, 3));

            // (7, 0) and (7, 2) are blocked by the soldier on the leg (8, 1), and (8, -1) is off
            // the board, which leaves (8, 3).
            Assert.Equal("8,3", Moves(board, 9, 1));
        }

        [Fact]
        public void Chariot_SlidesUntilAPieceAndTakesOnlyAnOpponent()
        {
            var board = Setup((RedChariot, 9, 0), (RedSoldier, 9, 2), (BlackSoldier, 6, 0), (RedGeneral, 9, 4), (BlackGeneral, 0, 3));

            // Moving up, the chariot stops at the capture on (6, 0); to the right it stops before
            // its own soldier on (9, 2).
            Assert.Equal("6,0 7,0 8,0 9,1", Moves(board, 9, 0));
        }

        [Fact]
        public void Canon_TakesOverExactlyOneScreen()
        {
            var board = Setup((RedCanon, 7, 1), (RedSoldier, 5, 1), (BlackSoldier, 3, 1), (BlackChariot, 1, 1),
                (RedGeneral, 9, 4), (BlackGeneral, 0, 3));

            // Going up, (6, 1) is free and (5, 1) is the screen, so only (3, 1) can be taken. The
            // chariot on (1, 1) would need two screens. The other lines are plain slides.
            Assert.Equal("3,1 6,1 7,0 7,2 7,3 7,4 7,5 7,6 7,7 7,8 8,1 9,1", Moves(board, 7, 1));
        }

        [Fact]
        public void Soldier_GoesForwardAndSidewaysOnlyAfterTheRiver()
        {
            var board = Setup((RedSoldier, 6, 0), (RedSoldier + 1, 4, 4), (RedGeneral, 9, 3), (BlackGeneral, 0, 5));

            // The soldier on (6, 0) has not crossed the river and only moves forward. Index 12 on
            // (4, 4) has crossed and also moves sideways.
            Assert.Equal("5,0", Moves(board, 6, 0));
            Assert.Equal("3,4 4,3 4,5", Moves(board, 4, 4));
        }

        // Moves that would lose one's general.

        [Fact]
        public void FacingGenerals_AreForbidden()
        {
            var board = Setup((RedGeneral, 9, 4), (RedChariot, 5, 4), (BlackGeneral, 0, 4));

            // The chariot stands between the generals on file 4. Sideways moves would leave the
            // generals facing, so only moves along the file remain, including the capture on (0,
            // 4).
            Assert.Equal("0,4 1,4 2,4 3,4 4,4 6,4 7,4 8,4", Moves(board, 5, 4));
        }

        [Fact]
        public void MoveIntoCheck_IsFlaggedAndRefusedByMakeMove()
        {
            var board = Setup((RedGeneral, 9, 4), (RedChariot, 8, 4), (BlackChariot, 2, 4), (BlackGeneral, 0, 3));
            var violations = 0;
            board.ViolateRule += () => violations++;

            // Moving off (8, 4) opens file 4 between Black's chariot and Red's general, so that
            // move is flagged GotChecked.
            Assert.True(board.GetAllMoves(board.GetBoardPieceAt(new BoardPosition(8, 4))).Single(m => m.To.Position == new BoardPosition(8, 0)).GotChecked);
            // MakeMove refuses the flagged move with null, raises ViolateRule once and leaves the
            // chariot in place.
            Assert.Null(board.MakeMove(new BoardPosition(8, 4), new BoardPosition(8, 0), true));
            Assert.Equal(1, violations);
            Assert.Equal(PieceRanks.Chariot, board.GetBoardPieceAt(new BoardPosition(8, 4)).Piece.Rank);
        }

        [Fact]
        public void MakeMove_TakesThePieceAndPassesTheTurn()
        {
            var board = Setup((RedGeneral, 9, 4), (RedChariot, 8, 4), (BlackChariot, 2, 4), (BlackGeneral, 0, 4));
            var chariot = board.GetBoardPieceAt(new BoardPosition(8, 4)).Piece;
            var taken = board.GetBoardPieceAt(new BoardPosition(2, 4)).Piece;

            var move = board.MakeMove(new BoardPosition(8, 4), new BoardPosition(2, 4), true);

            Assert.Same(chariot, move.From.Piece);
            Assert.Same(taken, move.To.Piece);
            // Taking the chariot on (2, 4) leaves Red's chariot on the open file with Black's
            // general on (0, 4), so the move is a capture and a check.
            Assert.Equal((PieceColors.Red, true, true), (move.Turn, move.IsCaptureMove, move.IsCheckMove));
            Assert.Same(taken, board.GetDeadPieces(PieceColors.Black).Single());
            Assert.Equal(PieceColors.Black, board.CurrentTurn);
            // It is Black's turn now, so a second Red move returns null.
            Assert.Null(board.MakeMove(new BoardPosition(9, 4), new BoardPosition(8, 4), true));
        }

        // Cờ Úp.

        [Fact]
        public void CoUp_FaceDownPieceMovesAsThePieceOfItsStartingSquare()
        {
            // Board(false) sets up Cờ Úp, where pieces start face down.
            var board = new Board(false);

            Assert.False(board.GetBoardPieceAt(new BoardPosition(9, 0)).Piece.Revealed);
            // The face-down piece on the chariot square slides like a chariot and stops before the
            // piece on (6, 0); the one on (9, 3) moves like an advisor.
            Assert.Equal("7,0 8,0", Moves(board, 9, 0));
            Assert.Equal("8,4", Moves(board, 9, 3));
        }

        [Fact]
        public void CoUp_RevealTurnsTheSamePieceFaceUpWithItsRealRank()
        {
            var board = new Board(false);
            var piece = board.GetBoardPieceAt(new BoardPosition(6, 0)).Piece;

            // Reveal returns the same Piece object, which now moves as a horse from (6, 0).
            Assert.Same(piece, board.Reveal(new RealTypeData { PieceIndex = piece.Index, PieceType = (byte)PieceRanks.Horse }));
            Assert.True(piece.Revealed);
            Assert.Equal("4,1 5,2 7,2 8,1", Moves(board, 6, 0));
        }

        [Fact]
        public void CoUp_RevealedAdvisorMayLeaveThePalace()
        {
            var board = new Board(false);
            var piece = board.GetBoardPieceAt(new BoardPosition(6, 4)).Piece;

            board.Reveal(new RealTypeData { PieceIndex = piece.Index, PieceType = (byte)PieceRanks.Advisor });
            // Once revealed, an advisor outside the palace moves to all four diagonals.
            Assert.Equal("5,3 5,5 7,3 7,5", Moves(board, 6, 4));
        }
    }
}
