namespace Assets.Scripts.API.Enums
{
	/// <summary>
	/// Why a challenge could not be sent.
	/// </summary>
	public enum ChallengeFailureCodes : byte
	{
		PLAYER_NOT_EXIST = 0,
		NOT_WAITING_IN_SAME_ROOM = 1
	}
}
