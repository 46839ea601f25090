using System;

namespace Assets.Scripts.Common.Extensions
{
    /// <summary>
    /// Extension methods for System.Random.
    /// </summary>
    public static class ExRandom
    {
        public static bool NextBool(this Random random)
        {
            return random.Next(2) == 1;
        }

        /// <summary>
        /// One of the items, picked at random.
        /// </summary>
        public static T NextItem<T>(this Random random, T[] items)
        {
            return items[random.Next(items.Length)];
        }
    }
}
