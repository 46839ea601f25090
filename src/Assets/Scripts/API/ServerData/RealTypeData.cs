/*
 * Piece index and piece type with a finishing column and row.
 */
namespace Assets.Scripts.API.ServerData
{
	public class RealTypeData
	{
		public byte PieceIndex;

		public byte PieceType;

		public byte FinishCol;
	
		public byte FinishRow;
	}
}
