/*
 * Outcome of a lucky box attempt, held in a single byte.
 */
namespace Assets.Scripts.API.ServerData
{
	public enum LuckyBoxCodes : byte
	{
		ALREADY_TRIED = 0,
		WIN = 1,
		LOSE = 2
	}
}
