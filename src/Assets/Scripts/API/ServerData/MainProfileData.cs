namespace Assets.Scripts.API.ServerData
{
	public class MainProfileData
	{
		public byte NubmerOfUnreadMail;
		public byte ActiveAvatar;
		public int NumberOfUnreadEvent;
		public sbyte ContinuousDays;
		public int NumberOfFriendRequests;
	}
}
