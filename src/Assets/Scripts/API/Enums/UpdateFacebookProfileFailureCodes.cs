namespace Assets.Scripts.API.Enums
{
	/// <summary>
	/// Why updating the profile of a Facebook account failed.
	/// </summary>
	public enum UpdateFacebookProfileFailureCodes : byte
	{
		ProfileUpdatedBefore = 0,
		InvalidUserName = 1,
		InvalidPassword = 2,
		UnavailableUsername = 3,
		LinkedAccount = 4
	}
}
