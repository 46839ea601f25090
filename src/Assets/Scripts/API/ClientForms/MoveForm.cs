/*
 * Client request for one piece move, given as byte column and row coordinates of the source and
 * target squares.
 */
namespace Assets.Scripts.API.ClientForms
{
	public class MoveForm
	{
		public byte FromCol;
		public byte FromRow;
		
		public byte ToCol;
		public byte ToRow;
	}
}
