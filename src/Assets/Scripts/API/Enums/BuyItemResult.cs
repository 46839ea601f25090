namespace Assets.Scripts.API.Enums
{
	/// <summary>
	/// Why buying an item failed.
	/// </summary>
	public enum BuyItemResult : byte
	{
		Duplicated = 0,
		NotAvailable = 1,
		NotEnoughMoney = 2
	}
}
