/*
 * Pairs an app package name with the bonus money tied to it.
 */
namespace Assets.Scripts.API.ServerData
{
	public class BonusForNewAppData
	{
		public string PackageName;
		public int BonusMoney;
	}
}
