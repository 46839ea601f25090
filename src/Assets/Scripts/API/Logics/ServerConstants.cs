/*
 * Shared server constants and the mapping from a money bonus type to its bonus fraction.
 */
using Assets.Scripts.API.Enums;

namespace Assets.Scripts.API.Logics
{
	public static class ServerConstants
	{
		public static readonly int MIN_BET_MONEY = 50;
		public static readonly string ADMIN_ACCOUNT = "admin";
		public static readonly string DEFAULT_DELIMITER = "#";
		public static readonly int DEFAULT_ELO = 1000;

		/// <summary>
		/// Fraction added on top of a base amount, for example 0.5 for FIFTY_PERCENT; any unlisted
		/// value gives 0.
		/// </summary>
		public static float GetMoneyBonus(AddMoneyBonusTypes type)
		{
			switch(type)
			{
				case AddMoneyBonusTypes.ZERO_PERCENT         : return 0f;
				case AddMoneyBonusTypes.THIRTY_PERCENT       : return 0.3f;
				case AddMoneyBonusTypes.FIFTY_PERCENT        : return 0.5f;
				case AddMoneyBonusTypes.HUNDRERD_PERCENT     : return 1f;
				case AddMoneyBonusTypes.HUNDRERD_FIFTY_PERCENT: return 1.5f;
				case AddMoneyBonusTypes.TWO_HUNDRERD_PERCENT	: return 2f;
				case AddMoneyBonusTypes.THREE_HUNDRERD_PERCENT	: return 3f;
				case AddMoneyBonusTypes.FOUR_HUNDRERD_PERCENT	: return 4f;
				case AddMoneyBonusTypes.FIVE_HUNDRERD_PERCENT	: return 5f;
				case AddMoneyBonusTypes.SIX_HUNDRERD_PERCENT	: return 6f;
				case AddMoneyBonusTypes.SEVENT_HUNDRERD_PERCENT: return 7f;
				case AddMoneyBonusTypes.EIGHT_HUNDRERD_PERCENT : return 8f;
				default                                        : return 0f;
			}
		}

		/// <summary>
		/// Multiplier including the base, for example 1.5 for FIFTY_PERCENT and 1 for an unlisted
		/// type.
		/// </summary>
		public static float GetMoneyBonusTotal(AddMoneyBonusTypes type)
		{
			return 1 + GetMoneyBonus(type);
		}
	}
}
