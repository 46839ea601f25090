using System;
using System.Collections.Generic;
using System.Linq;

namespace Assets.Scripts.Common.Extensions
{
    /// <summary>
    /// Typed helpers over System.Enum.
    /// </summary>
    public static class ExEnum
    {
        public static IEnumerable<T> GetValues<T>()
        {
            return Enum.GetValues(typeof(T)).Cast<T>();
        }

        /// <summary>
        /// Parses the name (case sensitive) or number of a value of T.
        /// </summary>
        public static bool TryParse<T>(string value, out T result) where T : struct
        {
            return Enum.TryParse(value, out result);
        }
    }
}
