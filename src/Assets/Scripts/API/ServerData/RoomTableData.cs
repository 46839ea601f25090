namespace Assets.Scripts.API.ServerData
{
	public class RoomTableData
	{
		public int TableId;
		public int BetMoney;
		public int Player1Elo;
		public int Player2Elo;
		public bool IsPlaying;

		/// <summary>
		/// Seats taken: a seat without a player comes with an Elo of 0.
		/// </summary>
		public int NumberOfPlayers
		{
			get
			{
				return (Player1Elo > 0 ? 1 : 0) + (Player2Elo > 0 ? 1 : 0);
			}
		}
	}
}
