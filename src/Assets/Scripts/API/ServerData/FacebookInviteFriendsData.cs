/*
 * Number of invited friends and the bonus money earned for them.
 */
namespace Assets.Scripts.API.ServerData
{
	public class FacebookInviteFriendsData
	{
		public int InvitedCount;
		public int BonusMoney;
	}
}
