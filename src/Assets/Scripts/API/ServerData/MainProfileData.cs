/*
 * Main profile counts: unread mail and events, friend requests, consecutive days, and the active
 * avatar.
 */
namespace Assets.Scripts.API.ServerData
{
	public class MainProfileData
	{
		public byte NumberOfUnreadMail;
		public byte ActiveAvatar;
		public int NumberOfUnreadEvent;
		public sbyte ContinuousDays;
		public int NumberOfFriendRequests;
	}
}
