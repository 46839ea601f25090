namespace Assets.Scripts.API.Enums
{
	/// <summary>
	/// Draw offers and surrender.
	/// </summary>
	public enum ChessOfferCodes : byte
	{
		DRAW_REQUEST = 0,
		DRAW_ACCEPT = 1,
		DRAW_REFUSE = 2,
		SURENDER = 3
	}
}
