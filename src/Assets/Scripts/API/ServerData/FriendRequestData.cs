/*
 * A friend request's user id and user name.
 */
namespace Assets.Scripts.API.ServerData
{
	public class FriendRequestData
	{
		public string UserId;
		public string Username;
	}
}
