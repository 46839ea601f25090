namespace Assets.Scripts.GameLogic.Xiangqi
{
    /// <summary>
    /// A cell of the board: a piece (null for an empty square) and where it stands.
    /// </summary>
    public class BoardPiece
    {
        public BoardPiece(Piece piece, BoardPosition position)
        {
            Piece = piece;
            Position = position;
        }

        public Piece Piece { get; }

        public BoardPosition Position { get; set; }

        /// <summary>
        /// Whether the piece has been captured (it stands off the board at (-1, -1)).
        /// </summary>
        public bool IsDead
        {
            get { return Position.Row < 0; }
        }
    }
}
