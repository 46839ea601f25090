namespace Assets.Scripts.Common.Extensions
{
    /// <summary>
    /// Display text of coin amounts and Elo points (see Globals.Formats).
    /// </summary>
    public static class ExNumber
    {
        /// <summary>
        /// Short coin text, e.g. 150K, 2,5M.
        /// </summary>
        public static string ToCoinString(this int coins)
        {
            return Globals.Formats.Coins(coins);
        }

        /// <summary>
        /// Coin text with every digit, e.g. 150.000.
        /// </summary>
        public static string ToFullCoinString(this int coins)
        {
            return Globals.Formats.Number(coins);
        }

        /// <summary>
        /// The rank title that the coins give, e.g. Địa Chủ.
        /// </summary>
        public static string ToRankString(this int coins)
        {
            return Globals.Formats.CoinRank(coins);
        }

        public static string ToEloString(this int elo)
        {
            return Globals.Formats.Elo(elo);
        }
    }
}
