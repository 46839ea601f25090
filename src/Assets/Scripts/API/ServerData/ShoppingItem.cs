/*
 * Holds a versioned list of shop items, each with texts, lifetime and price.
 */
using System.Collections.Generic;

namespace Assets.Scripts.API.ServerData
{
	public class ShoppingItem
	{
		public int Version;
		public List<ShoppingItemData> Items;
	}
}
