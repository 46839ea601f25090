/*
 * Identifies a created table by its room id and table id.
 */
namespace Assets.Scripts.API.ServerData
{
	public class CreateTableData
	{
		public byte RoomId;
		public int TableId;
	}
}
