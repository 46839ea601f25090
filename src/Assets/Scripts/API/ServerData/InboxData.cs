namespace Assets.Scripts.API.ServerData
{
	using Scripts.Common.Controls.MessageBoxes;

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
