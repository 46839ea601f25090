/*
 * Challenge details: a player's name, that player's Elo and the bet money.
 */
namespace Assets.Scripts.API.ServerData
{
	public class ChallengeData
	{
		public string PlayerName;
		public int PlayerElo;
		public int BetMoney;
	}
}
