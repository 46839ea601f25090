namespace Assets.Scripts.API.Enums
{
	/// <summary>
	/// Inbox folders.
	/// </summary>
	public enum MailBoxTypes : byte
	{
		Personal = 0,
		SystemMail = 1
	}
}
