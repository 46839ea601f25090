/*
 * A player's items of one type, each with an id and a remaining time; the defined type values are
 * 0 and 2.
 */
using System;

namespace Assets.Scripts.API.ServerData
{
	public class PlayerItemsData
	{
		public enum PlayerItemsDataType : byte
		{
			Avatar       = 0,
			GameItem     = 2
		}

		public class PlayerItem
		{
			public byte ItemId;
			public TimeSpan RemainTime;
		}

		public PlayerItemsDataType ItemType;
		public PlayerItem[] Items;
	}
}
