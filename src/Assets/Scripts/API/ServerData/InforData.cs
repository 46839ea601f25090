/*
 * Move state code reported for a seat position.
 */
namespace Assets.Scripts.API.ServerData
{
	using Enums;

	public class InforData
	{
		public MoveStateCodes Code;
		public byte Position;
	}
}
