/*
 * Resume data: money, two Elo fields, and the game, mode, room and table; RoomId is signed here.
 */
using Assets.Scripts.API.Enums;

namespace Assets.Scripts.API.ServerData
{
	public class ResumeData
	{
		public int Money;
		public int EloCoTuong;
		public int EloCoUp;
		public GameIds GameId;
		public sbyte RoomId;
		public GameModes GameMode;
		public int TableId;
	}
}
