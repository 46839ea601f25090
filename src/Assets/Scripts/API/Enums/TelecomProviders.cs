namespace Assets.Scripts.API.Enums
{
	/// <summary>
	/// Mobile carriers of the scratch cards and SMS payments.
	/// </summary>
	public enum TelecomProviders : byte
	{
		Mobifone = 0,
		VinaPhone = 1,
		VietTel = 2
	}
}
