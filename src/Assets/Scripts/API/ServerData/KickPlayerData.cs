/*
 * Reason for leaving a table, plus an optional second reason that may be null.
 */
namespace Assets.Scripts.API.ServerData
{
	using Enums;

	public class KickPlayerData
	{
		public LeaveTableReasons Reason;
		public LeaveTableReasons? OtherReason;
	}
}
