/*
 * Bonus levels numbered 0 to 11 in a single byte. Each name gives a percent, and the percents rise
 * with the number.
 */
namespace Assets.Scripts.API.Enums
{
	/// <summary>
	/// Bonus added to a payment (ServerConstants.GetMoneyBonus).
	/// </summary>
	public enum AddMoneyBonusTypes : byte
	{
		ZERO_PERCENT = 0,
		THIRTY_PERCENT = 1,
		FIFTY_PERCENT = 2,
		HUNDRERD_PERCENT = 3,
		HUNDRERD_FIFTY_PERCENT = 4,
		TWO_HUNDRERD_PERCENT = 5,
		THREE_HUNDRERD_PERCENT = 6,
		FOUR_HUNDRERD_PERCENT = 7,
		FIVE_HUNDRERD_PERCENT = 8,
		SIX_HUNDRERD_PERCENT = 9,
		SEVENT_HUNDRERD_PERCENT = 10,
		EIGHT_HUNDRERD_PERCENT = 11
	}
}
