namespace Assets.Scripts.Common.Extensions
{
    /// <summary>
    /// Extension methods for strings.
    /// </summary>
    public static class ExString
    {
        /// <summary>
        /// True when the string is null, empty or only white space.
        /// </summary>
        public static bool IsNullOrWhitespace(this string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }
    }
}
