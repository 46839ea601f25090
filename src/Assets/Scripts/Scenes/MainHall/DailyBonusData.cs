/*
 * Builds one entry per configured daily bonus amount, numbering days from one; amounts of [100,
 * 200] give day 1 worth 100 and day 2 worth 200. Each access builds a new array.
 */
using System.Linq;

namespace Assets.Scripts.Scenes.MainHall
{
    public class DailyBonusData
    {
        public int DayNo;
        public int Amount;

        public static DailyBonusData[] Data
        {
            get
            {
                return Globals.Settings.DailyBonusAmount.Select((m, i) => new DailyBonusData
                {
                    DayNo = i + 1,
                    Amount = m,
                }).ToArray();
            }
        }
    }
}
