/*
 * Maps a trophy's id, name and description to the JSON keys "id", "name" and "desc". On reading, a
 * missing id gives 0, and a missing or null name or description gives null.
 */
using Assets.Scripts.Common.JSON;

namespace Assets.Scripts.API.ServerData
{
	public class TrophyInfo : mJsonObject
	{
		public byte Id;
		public string Name;
		public string Description;

		protected override void GetFields(mJsonMappings m)
		{
			m.Set("id", Id);
			m.Set("name", Name);
			m.Set("desc", Description);
		}

		protected override void SetFields(mJsonMappings m)
		{
			Id = m.Get<byte>("id");
			Name = m.Get("name", (string)null);
			Description = m.Get("desc", (string)null);
		}
	}
}
