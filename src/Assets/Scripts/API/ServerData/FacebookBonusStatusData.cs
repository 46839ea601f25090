/*
 * Three flags recording which social bonuses have already been taken.
 */
namespace Assets.Scripts.API.ServerData
{
	public class FacebookBonusStatusData
	{
		public bool IsLikeBonusTaken;
		public bool IsAllowPostOnWallBonusTaken;
		public bool IsConnectBonusTaken;
	}
}
