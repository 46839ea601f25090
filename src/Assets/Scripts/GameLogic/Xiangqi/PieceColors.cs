namespace Assets.Scripts.GameLogic.Xiangqi
{
    /// <summary>
    /// The two sides. Red moves first and sits at the bottom of the board.
    /// </summary>
    public enum PieceColors
    {
        Red,
        Black
    }
}
