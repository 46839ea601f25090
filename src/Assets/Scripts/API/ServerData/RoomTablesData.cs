/*
 * Holds a table count in one byte, beside an array of table data.
 */
namespace Assets.Scripts.API.ServerData
{
	public class RoomTablesData
	{
		public byte TableCount;
		public TableData[] Tables;
	}
}
