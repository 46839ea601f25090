/*
 * Item record that maps itself to and from JSON through mJsonObject, using short key strings.
 */
using Assets.Scripts.Common.JSON;

namespace Assets.Scripts.API.ServerData
{
	public class ItemInfo : mJsonObject
	{
		public byte Id;
		public string Name;
		public string Description;
		public int Days;
		public int Price;
		public byte Type;

		/// <summary>
		/// Keys here must match those read in SetFields, or a written field will not be read back.
		/// </summary>
		protected override void GetFields(mJsonMappings m)
		{
			m.Set("id", Id);
			m.Set("name", Name);
			m.Set("desc", Description);
			m.Set("days", Days);
			m.Set("price", Price);
			m.Set("type", Type);
		}

		protected override void SetFields(mJsonMappings m)
		{
			Id = m.Get<byte>("id");
			Name = m.Get("name", (string)null);
			Description = m.Get("desc", (string)null);
			Days = m.Get<int>("days");
			Price = m.Get<int>("price");
			Type = m.Get<byte>("type");
		}
	}
}
