/*
 * Pairs an int amount with a float rate, written to and read from the JSON keys "amount" and
 * "rate".
 */
using Assets.Scripts.Common.JSON;

namespace Assets.Scripts.API.ServerData
{
	public class TheCaoRate : mJsonObject
	{
		public int Amount;
		public float Rate;

		protected override void GetFields(mJsonMappings m)
		{
			m.Set("amount", Amount);
			m.Set("rate", Rate);
		}

		protected override void SetFields(mJsonMappings m)
		{
			Amount = m.Get<int>("amount");
			Rate = m.Get<float>("rate");
		}
	}
}
