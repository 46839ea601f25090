namespace Assets.Scripts.API.ServerData
{
	public class TableSettingsData
	{
		public int TableId;
		public int BetMoney;
		public byte TableInfo;
		public int Player1Elo;
		public int Player2Elo;

		public byte NumberOfAllowedPlayers;
		public bool HasPassword;

		/// <summary>
		/// TableInfo packs the owner's settings: the low 7 bits are the number of allowed players, the high bit tells that a password is set.
		/// </summary>
		public void ParseInfo()
		{
			NumberOfAllowedPlayers = (byte)(TableInfo & 0x7F);
			HasPassword = (TableInfo & 0x80) != 0;
		}
	}
}
