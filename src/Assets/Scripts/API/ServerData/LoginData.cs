/*
 * Login result in two parts: account data, including money, avatar, bonus type, flags and two Elo
 * fields, and resume data naming a game, mode, room and table.
 */
using Assets.Scripts.API.Enums;

namespace Assets.Scripts.API.ServerData
{
	public class LoginData
	{
		public class LoginUserData
		{
			public byte AvatarId;
			public sbyte DailyBonus;
			public AddMoneyBonusTypes AddMoneyBonusType;
			public int Money;
			public string Username;
			public string Password;
			public string AppVersionBuffer;
			public bool CanUpdateProfile;
			public bool IsFacebookAccount;
			public int EloCoTuong;
			public int EloCoUp;
			public bool IsFake;
		}

		public class LoginResumeData
		{
			public GameIds GameId;
			public GameModes GameMode;
			public byte RoomID;
			public int TableID;
		}

		public LoginUserData UserData;
		public LoginResumeData ResumeData;
	}
}
