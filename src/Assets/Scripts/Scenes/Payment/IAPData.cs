/*
 * Fixed in-app purchase packs with amounts and price labels; ImageId picks an icon tier from the
 * amount.
 */
using System.Collections.Generic;

namespace Assets.Scripts.Scenes.Payment
{
    public class IAPData
    {
        public IAPData(int amount, string price)
        {
            Price = price;
            Amount = amount;
        }

        /// <summary>
        /// Below 250000 is tier 0, below 600000 is 1, below 1200000 is 2, and anything larger is 3.
        /// The four packs land one per tier; for example, 250000 gives 1.
        /// </summary>
        public byte ImageId
        {
            get
            {
                var amount = Amount;
                if (amount < 250000) return 0;
                if (amount < 600000) return 1;
                if (amount < 1200000) return 2;
                return 3;
            }
        }

        public int Amount { get; set; }
        public string Price { get; set; }

        public static IAPData[] GetAllItems()
        {
            return new List<IAPData>
            {
                new IAPData(40000, "0.99$"),
                new IAPData(250000, "4.99$"),
                new IAPData(600000, "9.99$"),
                new IAPData(1200000, "19.99$"),
            }.ToArray();
        }
    }
}
