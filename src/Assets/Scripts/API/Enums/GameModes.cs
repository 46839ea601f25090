namespace Assets.Scripts.API.Enums
{
	/// <summary>
	/// Game speed chosen in the main hall.
	/// </summary>
	public enum GameModes : byte
	{
		Slow = 0,
		Fast = 1
	}
}
