/*
 * Payment settings: service ids, SMS text, a bonus percent, small and big price and amount pairs,
 * and per-provider lists of unavailable SMS and card channels.
 */
using System;
using System.Linq;

namespace Assets.Scripts.API.ServerData
{
	using Enums;

	public class ContentProviderInfo
	{
		public string BigMoneyServiceId;
		public string SmallMoneyServiceId;
		public string SMSContent;
		public TelecomProviders[] UnavailableSMSTelcos;
		public TelecomProviders[] UnavailableTheCaoTelcos;
		public int BonusPercent;
		public int SmallPrice;
		public int SmallAmount;
		public int BigPrice;
		public int BigAmount;

		/// <summary>
		/// A null list means no provider is marked unavailable, so both checks then return false.
		/// </summary>
		public bool IsTheCaoUnavailable(TelecomProviders provider)
		{
			return UnavailableTheCaoTelcos != null && UnavailableTheCaoTelcos.Contains(provider);
		}

		public bool IsSMSUnavailable(TelecomProviders provider)
		{
			return UnavailableSMSTelcos != null && UnavailableSMSTelcos.Contains(provider);
		}
	}
}
