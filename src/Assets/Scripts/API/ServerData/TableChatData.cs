/*
 * Holds a chat message paired with a byte position at the table.
 */
namespace Assets.Scripts.API.ServerData
{
	public class TableChatData
	{
		public byte Position;
		public string Message;
	}
}
