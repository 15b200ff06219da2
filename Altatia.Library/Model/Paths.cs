/*
 * Helpers for folder paths split on the platform's directory separator; they find the deepest
 * folder shared by a disc's songs or an album's discs.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Altatia.Model
{
    public static class Paths
    {
        /// <summary>
        /// Null when the separator is missing or appears only at the start. Example with '/':
        /// "/music/a.mp3" gives "/music", and "/music" gives null.
        /// </summary>
        public static string GetParentPath(string path)
        {
            char separator = System.IO.Path.DirectorySeparatorChar;
            int index = path.LastIndexOf(separator);
            return index > 0 ? path.Substring(0, index) : null;
        }

        /// <summary>
        /// An empty list gives null and one element gives its own value. Otherwise the longer path
        /// is cut to its parent, or both are cut when lengths match, until the two agree. Example
        /// with '\': "C:\M\A\B" and "C:\M\C" become "C:\M\A" and "C:\M\C", then both become "C:\M".
        /// A null value or a null parent ends the search with null.
        /// </summary>
        public static string GetCommonPath<T>(IList<T> elements, Func<T, string> getter)
        {
            switch (elements.Count)
            {
                case 0:
                    return null;
                case 1:
                    return getter(elements[0]);
            }
            string ret = getter(elements[0]);
            if (ret == null)
                return null;
            for (int i = 1; i < elements.Count; i++)
            {
                if (!(getter(elements[i]) is string other))
                    return null;
                while (!string.Equals(ret, other, StringComparison.Ordinal))
                {
                    if (ret.Length > other.Length)
                        ret = GetParentPath(ret);
                    else if (ret.Length < other.Length)
                        other = GetParentPath(other);
                    else
                    {
                        ret = GetParentPath(ret);
                        other = GetParentPath(other);
                    }
                    if (ret == null || other == null)
                        return null;
                }
            }
            return ret;
        }
    }
}
