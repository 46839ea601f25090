/*
 * Friend list entry with online state, relationship, coins, avatar and current table location,
 * sortable by player name.
 */
using System;

namespace Assets.Scripts.API.ServerData
{
	using Enums;

	public class FriendData : IComparable
	{
		public enum Relationship : sbyte
		{
			NoRelation = -1,
			IsFriend = 0,
			IsRequesting = 1,
		}

		public bool IsOnline;
		public Relationship FriendStatus;
		public int Coins;
		public string PlayerName;
		public byte AvatarId;

		public GameIds GameId;
		public byte RoomId;
		public int TableId;

		/// <summary>
		/// Orders by PlayerName, ignoring case with invariant culture; anything that is not a
		/// FriendData returns -1.
		/// </summary>
		public int CompareTo(object obj)
		{
			FriendData r = obj as FriendData;

			if(r != null)
			{
				return string.Compare(this.PlayerName, r.PlayerName, StringComparison.InvariantCultureIgnoreCase);
			}

			return -1;
		}
	}
}
