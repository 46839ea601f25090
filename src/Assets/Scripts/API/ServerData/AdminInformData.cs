/*
 * Server notice carrying its text and the minutes remaining.
 */
namespace Assets.Scripts.API.ServerData
{
	public class AdminInformData
	{
		public int RemainingMinutes;
		public string Content;
	}
}
