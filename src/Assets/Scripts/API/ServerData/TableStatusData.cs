/*
 * Tells whether the table with the given id is in play.
 */
namespace Assets.Scripts.API.ServerData
{
	public class TableStatusData
	{
		public int TableId;
		public bool IsPlaying;
	}
}
