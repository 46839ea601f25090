/*
 * End-of-game result: the winner's seat, the result type, and each player's money and Elo changes
 * keyed by seat position.
 */
namespace Assets.Scripts.API.ServerData
{
	using Enums;

	public class FinishGameData
	{
		public class PlayerResult
		{
			public byte Position;
			public int DeltaMoney;
			public int DeltaElo;
		}

		public byte WinnerPosition;
		public FinishGameTypes ResultType;
		public PlayerResult[] Players;
	}
}
