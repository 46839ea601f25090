namespace Assets.Scripts.GameLogic.Xiangqi
{
    /// <summary>
    /// A piece, known by its index in the server's piece list. Its colour and its starting square
    /// (hence PosRank) follow from the index. In Cờ Úp a face-down piece moves as PosRank until revealed.
    /// </summary>
    public class Piece
    {
        public Piece(byte index, PieceColors color, PieceRanks posRank)
        {
            Index = index;
            Color = color;
            PosRank = posRank;
            TrueRank = posRank;
        }

        /// <summary>
        /// The index in the server's piece list (0..15 Red, 16..31 Black).
        /// </summary>
        public byte Index { get; }

        public PieceColors Color { get; }

        /// <summary>
        /// The rank of the piece whose starting square this piece started on.
        /// </summary>
        public PieceRanks PosRank { get; }

        /// <summary>
        /// The real rank, known once the piece is face up.
        /// </summary>
        public PieceRanks TrueRank { get; set; }

        public bool Revealed { get; set; }

        /// <summary>
        /// The rank the piece moves as: its real rank when face up, else the rank of its starting square.
        /// </summary>
        public PieceRanks Rank
        {
            get { return Revealed ? TrueRank : PosRank; }
        }
    }
}
