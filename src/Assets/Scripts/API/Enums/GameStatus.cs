namespace Assets.Scripts.API.Enums
{
	/// <summary>
	/// Status of a table. Any other value (0 when absent) means the table is being set up.
	/// </summary>
	public enum GameStatus : byte
	{
		Playing = 1,
		Finished = 2
	}
}
