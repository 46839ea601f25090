namespace Assets.Scripts.API.Enums
{
	/// <summary>
	/// Kinds of shop items (numbered as PlayerItemsData.PlayerItemsDataType: avatar 0, game item 2).
	/// </summary>
	public enum ShoppingItemTypes : byte
	{
		Avatar = 0,
		Asset = 1,
		Wand = 2
	}
}
