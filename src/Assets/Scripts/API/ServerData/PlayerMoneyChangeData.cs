/*
 * A player's name paired with a bonus coin amount.
 */
namespace Assets.Scripts.API.ServerData
{
	public class PlayerMoneyChangeData
	{
		public string PlayerName;
		public int BonusCoins;
	}
}
