namespace Assets.Scripts.GameLogic.Xiangqi
{
    /// <summary>
    /// A possible move of a piece, as listed by Board.GetAllMoves.
    /// </summary>
    public class BoardMoveStatus : BoardMove
    {
        public BoardMoveStatus(BoardPiece from, BoardPiece to)
            : base(from, to)
        {
        }

        /// <summary>
        /// Whether the move would leave the mover's own general in check (or facing the other general), so it may not be played.
        /// </summary>
        public bool GotChecked { get; set; }
    }
}
