/*
 * A piece move given as byte source and target columns and rows, plus the remaining time.
 */
using Assets.Scripts.API.Enums;
using System;

namespace Assets.Scripts.API.ServerData
{
	public class MovePieceData
	{
		public byte FromCol;
		public byte FromRow;
		
		public byte ToCol;
		public byte ToRow;
		
		public TimeSpan RemainTime;
	}
}
