/*
 * Table invitation: room, table, bet money, a player's name and Elo, and an auto flag.
 */
namespace Assets.Scripts.API.ServerData
{
	using Enums;

	public class InvitationData
	{
		public byte RoomId;
		public int TableId;
		public int BetMoney;
		public string PlayerName;
		public int PlayerElo;
		public bool IsAuto;
	}
}
