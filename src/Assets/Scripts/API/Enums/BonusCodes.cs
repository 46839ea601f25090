namespace Assets.Scripts.API.Enums
{
	/// <summary>
	/// Code of the PLAYER_HAS_BONUS push.
	/// </summary>
	public enum BonusCodes : byte
	{
	}
}
