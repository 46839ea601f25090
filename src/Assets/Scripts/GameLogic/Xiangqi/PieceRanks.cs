namespace Assets.Scripts.GameLogic.Xiangqi
{
    /// <summary>
    /// The kinds of pieces. The server's piece type byte (TableSyncData.Piece.Type, RealTypeData.PieceType) is this value.
    /// </summary>
    public enum PieceRanks
    {
        General,
        Advisor,
        Elephant,
        Horse,
        Chariot,
        Canon,
        Soldier
    }
}
