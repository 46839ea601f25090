namespace Assets.Scripts.API.Enums
{
	/// <summary>
	/// Code of a refused scratch card.
	/// </summary>
	public enum ScratchCardCodes : byte
	{
	}
}
