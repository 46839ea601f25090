/*
 * Holds a snapshot of a table's game: status, time limits, rule, seats, remaining times, active
 * seat, last move and all pieces. Move turns two packed squares into columns and rows on a
 * nine-column board.
 */
using System;

namespace Assets.Scripts.API.ServerData
{
	using Enums;

	public class TableSyncData
	{
		public class Move
		{
			private const int COLUMNS = 9;

			public byte FromCol;
			public byte FromRow;

			public byte ToCol;
			public byte ToRow;

			/// <summary>
			/// Each square comes packed in one sbyte: row * 9 + col. A negative square means there is no last move (null).
			/// </summary>
			public static Move Parse(sbyte from, sbyte to)
			{
				if (from < 0 || to < 0)
				{
					return null;
				}

				// Squares count row by row, so a from of 22 gives column 22 % 9 = 4 and row 22 / 9
				// = 2.
				return new Move
				{
					FromCol = (byte)(from % COLUMNS),
					FromRow = (byte)(from / COLUMNS),
					ToCol = (byte)(to % COLUMNS),
					ToRow = (byte)(to / COLUMNS)
				};
			}
		}

		public class Piece
		{
			public byte Col;
			public byte Row;
			public bool IsDead;
			public bool IsFaceUp;
			public byte Type;
		}

		public GameStatus GameStatus;
		public TimeSpan GameTime;
		public TimeSpan MoveTime;
		public CoUpRules Rule;

		public byte FirstPlayerPosition;
		public byte SecondPlayerPosition;
		public TimeSpan MoveRemainingTime;
		public TimeSpan GameRemainTime1;
		public TimeSpan GameRemainTime2;
		public byte ActivePlayerPosition;
		public Move LastMove;
		public bool AllowObserverChat;
		public Piece[] Pieces;
	}
}
