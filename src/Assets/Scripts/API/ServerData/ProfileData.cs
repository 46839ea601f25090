/*
 * Public profile of a player: coins, avatar, personal details, a friend flag and leaderboard
 * position.
 */
using Assets.Scripts.API.Enums;
using System;

namespace Assets.Scripts.API.ServerData
{
	public class ProfileData
	{
		public int Coins;
		public byte AvatarId;
		public string Fullname;
		public Genders Gender;
		public string Email;
		public DateTime BirthDate;
		public string HomeTown;
		public string Status;
		public bool IsFriend;
		public int LeaderboardPosition;
	}
}
