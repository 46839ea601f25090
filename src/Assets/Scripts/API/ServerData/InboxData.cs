/*
 * Received mail whose To always reads as the logged-in user's name from Globals.App.User.
 */
namespace Assets.Scripts.API.ServerData
{

	public class InboxData : MailData
	{
		public override string To
		{
			get
			{
				return Globals.App.User.Username;
			}
		}

		public bool IsRead
		{
			get;
			set;
		}
	}
}
