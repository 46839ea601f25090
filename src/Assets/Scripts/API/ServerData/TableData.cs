namespace Assets.Scripts.API.ServerData
{
	public class TableData
	{
		public int TableId;
		public int BetMoney;
		public byte Info;

		public byte NumberOfAllowedPlayers;
		public bool HasPassword;

		/// <summary>
		/// Info packs the table settings as TableSettingsData.TableInfo does.
		/// </summary>
		public void ParseInfo()
		{
			NumberOfAllowedPlayers = (byte)(Info & 0x7F);
			HasPassword = (Info & 0x80) != 0;
		}
	}
}
