/*
 * Parses dotted version text into integer parts; all four ordering operators go through one
 * comparison of those parts.
 */
namespace Altatia.Commons
{
    using System;

    /// <summary>
    /// A version such as "1.4.2", compared part by part; a missing part counts as 0.
    /// </summary>
    public sealed class Version
    {
        private readonly int[] parts;

        public Version(string version)
        {
            // Each part must parse as an int: text such as "1.4-beta" or an empty part as in
            // "1..2" makes int.Parse throw.
            string[] texts = version.Trim().Split('.');
            this.parts = new int[texts.Length];

            for (int i = 0; i < texts.Length; i++)
                this.parts[i] = int.Parse(texts[i]);
        }

        private static int Compare(Version first, Version second)
        {
            // Runs to the longer length; e.g. 1.4 against 1.4.2 compares 1 with 1, 4 with 4, then
            // 0 with 2, so 1.4 is less.
            for (int i = 0; i < Math.Max(first.parts.Length, second.parts.Length); i++)
            {
                int a = i < first.parts.Length ? first.parts[i] : 0;
                int b = i < second.parts.Length ? second.parts[i] : 0;

                // The first differing part decides, numerically, so 1.10 is greater than 1.9.
                if (a != b)
                    return a.CompareTo(b);
            }

            return 0;
        }

        public static bool operator <(Version first, Version second)
        {
            return Compare(first, second) < 0;
        }

        public static bool operator >(Version first, Version second)
        {
            return Compare(first, second) > 0;
        }

        public static bool operator <=(Version first, Version second)
        {
            return Compare(first, second) <= 0;
        }

        public static bool operator >=(Version first, Version second)
        {
            return Compare(first, second) >= 0;
        }
    }
}
