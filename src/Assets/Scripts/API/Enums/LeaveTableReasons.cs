namespace Assets.Scripts.API.Enums
{
	/// <summary>
	/// Why a player left a table.
	/// </summary>
	public enum LeaveTableReasons : byte
	{
		PlayerLeaveGame = 0,
		OwnerKick = 1,
		TimeOutKick = 2,
		UnreadyTimeOut = 3,
		LowCash = 4
	}
}
