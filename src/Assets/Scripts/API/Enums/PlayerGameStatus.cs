namespace Assets.Scripts.API.Enums
{
	/// <summary>
	/// Status of a player at a table.
	/// </summary>
	public enum PlayerGameStatus : byte
	{
		TableOwner = 0,
		NotReady = 1,
		Ready = 2,
		ReadyForStart = 3
	}
}
