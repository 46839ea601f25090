/*
 * Online flag, game id and in-table flag of a friend whose table could not be joined.
 */
namespace Assets.Scripts.API.ServerData
{
	using Enums;

	public class JoinFriendTableFailureData
	{
		public bool IsOnline;
		public GameIds GameId;
		public bool IsInTable;
	}
}
