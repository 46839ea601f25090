using System;

namespace Assets.Scripts.Common.Extensions
{
    /// <summary>
    /// Extension methods for types.
    /// </summary>
    public static class ExType
    {
        /// <summary>
        /// True for the types kept as plain text rather than JSON (see Globals.Convert.IsPrimitiveType).
        /// </summary>
        public static bool IsPrimitiveType(this Type type)
        {
            return Globals.Convert.IsPrimitiveType(type);
        }
    }
}
