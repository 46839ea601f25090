/*
 * Holds a ranking page. Mine has the current player's avatar, money, place and points. TopPlayers
 * lists the ranked players, and each one is tagged with the category and the type it was ranked
 * under.
 */
namespace Assets.Scripts.API.ServerData
{
	public class TopPlayersData
	{
		/// <summary>
		/// Ranking, in the order of the tabs.
		/// </summary>
		public enum TopCategory : byte
		{
			DAI_GIA = 0,
			NHIET_TINH = 1,
			CO_TUONG = 2,
			CO_UP = 3
		}

		/// <summary>
		/// This is the second key of each entry, beside its category.
		/// </summary>
		public enum TopType : byte
		{
			DAN_DAU = 0,
			DANG_LEN = 1
		}

		public class MyData
		{
			public byte AvatarId;
			public int Money;
			public int Position;
			public int TotalPoint;
			public int RisingPoint;
		}

		public class PlayerData
		{
			public TopCategory Category;
			public TopType Type;
			public string PlayerName;
			public byte AvatarId;
			public int Money;
			public bool IsFriend;
			public int TotalPoint;
			public int RisingPoint;
		}

		public MyData Mine;
		public PlayerData[] TopPlayers;
	}
}
