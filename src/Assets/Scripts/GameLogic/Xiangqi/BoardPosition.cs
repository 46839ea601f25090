namespace Assets.Scripts.GameLogic.Xiangqi
{
    /// <summary>
    /// A square of the board: row 0..9 from the top (Black's side), column 0..8 from the left.
    /// (-1, -1) stands for off the board (a captured piece).
    /// </summary>
    public struct BoardPosition
    {
        public BoardPosition(int row, int col)
        {
            Row = row;
            Col = col;
        }

        public int Row { get; }

        public int Col { get; }

        public static bool operator ==(BoardPosition a, BoardPosition b)
        {
            return a.Row == b.Row && a.Col == b.Col;
        }

        public static bool operator !=(BoardPosition a, BoardPosition b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is BoardPosition && this == (BoardPosition)obj;
        }

        public override int GetHashCode()
        {
            return Row * 16 + Col;
        }
    }
}
