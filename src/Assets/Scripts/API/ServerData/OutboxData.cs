namespace Assets.Scripts.API.ServerData
{
	using Scripts.Common.Controls.MessageBoxes;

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
