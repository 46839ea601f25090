/*
 * Sent mail whose From always reads as the logged-in user's name from Globals.App.User.
 */
namespace Assets.Scripts.API.ServerData
{

	public class OutboxData : MailData
	{
		public override string From
		{
			get
			{
				return Globals.App.User.Username;
			}
		}
	}
}
