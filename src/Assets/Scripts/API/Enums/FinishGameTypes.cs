namespace Assets.Scripts.API.Enums
{
	/// <summary>
	/// How a game ended.
	/// </summary>
	public enum FinishGameTypes : byte
	{
		Draw = 0,
		WinNormal = 1,
		WinByTime = 2,
		WinBySurrender = 3
	}
}
