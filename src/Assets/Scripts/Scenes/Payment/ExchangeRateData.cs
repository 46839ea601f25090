/*
 * Turns one telecom provider's card rates from the settings into display rows.
 */
using Assets.Scripts.API.Enums;
using Assets.Scripts.API.ServerData;

using System.Linq;

namespace Assets.Scripts.Scenes.Payment
{
    public class ExchangeRateData
    {
        public int Value;
        public int Exchanged;

        /// <summary>
        /// Exchanged is Amount times Rate, truncated by the int cast. For example, 10001 at 0.5
        /// gives 5000.
        /// </summary>
        public static ExchangeRateData[] RateData(TelecomProviders provider)
        {
            return Globals.Settings.GetTheCaoRates(provider)
                .Select(m => new ExchangeRateData { Value = m.Amount, Exchanged = (int)(m.Rate * m.Amount) })
                .ToArray();
        }
    }
}
