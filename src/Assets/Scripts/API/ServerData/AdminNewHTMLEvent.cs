/*
 * Server message giving an event's id and a display count.
 */
namespace Assets.Scripts.API.ServerData
{
	public class AdminNewHTMLEvent
	{
		public int ID;
		public int DisplayCount;
	}
}
