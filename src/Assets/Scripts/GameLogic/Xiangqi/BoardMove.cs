namespace Assets.Scripts.GameLogic.Xiangqi
{
    /// <summary>
    /// A move: From holds the moving piece on its starting square, To the captured piece (or null) on the target square.
    /// </summary>
    public class BoardMove
    {
        public BoardMove(BoardPiece from, BoardPiece to)
        {
            From = from;
            To = to;
            if (from.Piece != null)
            {
                Turn = from.Piece.Color;
            }
        }

        public BoardPiece From { get; }

        public BoardPiece To { get; }

        /// <summary>
        /// The side that moved.
        /// </summary>
        public PieceColors Turn { get; }

        /// <summary>
        /// Whether the move puts the opponent's general in check.
        /// </summary>
        public bool IsCheckMove { get; set; }

        public bool IsCaptureMove { get; set; }
    }
}
