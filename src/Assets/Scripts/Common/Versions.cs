using System;
using System.Linq;

namespace Assets.Scripts.Common
{
    /// <summary>
    /// Version strings made of numbers joined with dots (e.g. 1.2.10).
    /// </summary>
    public static class Versions
    {
        /// <summary>
        /// Compares two versions part by part, as numbers; a missing part counts as 0.
        /// </summary>
        /// <returns>More than 0 when a is newer than b, less than 0 when it is older, 0 when they are the same.</returns>
        public static int CompareVersion(string a, string b)
        {
            var x = Parts(a);
            var y = Parts(b);
            for (int i = 0; i < Math.Max(x.Length, y.Length); i++)
            {
                int p = i < x.Length ? x[i] : 0;
                int q = i < y.Length ? y[i] : 0;
                if (p != q)
                {
                    return p.CompareTo(q);
                }
            }
            return 0;
        }

        /// <summary>
        /// The version without leading zeros and without trailing 0 parts after major.minor (1.02.0 gives 1.2).
        /// </summary>
        public static string Normalize(string version)
        {
            var parts = Parts(version).ToList();
            while (parts.Count > 2 && parts[parts.Count - 1] == 0)
            {
                parts.RemoveAt(parts.Count - 1);
            }
            while (parts.Count < 2)
            {
                parts.Add(0);
            }
            return string.Join(".", parts.Select(m => m.ToString()).ToArray());
        }

        /// <summary>
        /// The numbers of the version; a part that is not a number counts as 0.
        /// </summary>
        private static int[] Parts(string version)
        {
            if (string.IsNullOrEmpty(version))
            {
                return new int[0];
            }

            return version.Split('.').Select(m =>
            {
                int n;
                return int.TryParse(m.Trim(), out n) ? n : 0;
            }).ToArray();
        }
    }
}
