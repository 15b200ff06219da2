/*
 * Prefix search over objects by the words of their texts. Each text is split into lowercase tokens
 * with accents stripped. A sorted token map lists the objects under each token, and a reverse map
 * lists each object's tokens, so Remove can clear an object without scanning the index. Objects
 * are compared by reference, so two distinct objects that are equal by Equals stay separate
 * entries. Find matches every query token as a prefix and keeps only the objects that match all of
 * them.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Altatia.Model.Search
{
    internal class SearchIndex<T>
    {
        /// <summary>
        /// Sorted in ordinal order, so all tokens sharing a prefix sit in one contiguous run that
        /// starts at FindStartIndex.
        /// </summary>
        private readonly SortedList<string, ISet<T>> dictionary;
        private readonly IDictionary<T, ISet<string>> reversed;

        internal SearchIndex()
        {
            dictionary = new SortedList<string, ISet<T>>(StringComparer.Ordinal);
            reversed = new Dictionary<T, ISet<string>>(IdentityComparer<T>.Instance);
        }

        internal void Add(T element, string text)
        {
            foreach (string token in Tokenizer.Parse(text))
            {
                GetOrCreateElementsSet(token).Add(element);
                GetOrCreateTokensSet(element).Add(token);
            }
        }

        internal void Add(T element, IEnumerable<string> texts)
        {
            foreach (string text in texts)
                Add(element, text);
        }

        /// <summary>
        /// A token whose object set becomes empty is dropped, so prefix scans do not visit dead
        /// keys.
        /// </summary>
        internal void Remove(T element)
        {
            if (reversed.TryGetValue(element, out ISet<string> tokens))
            {
                reversed.Remove(element);
                foreach (string token in tokens)
                    if (dictionary.TryGetValue(token, out ISet<T> elements) && elements.Remove(element) && elements.Count == 0)
                        dictionary.Remove(token);
            }
        }

        /// <summary>
        /// Each token's matches are intersected with the previous result. Example: "be sh" keeps
        /// objects that have one token starting with "be" and one starting with "sh". A query with
        /// no tokens returns an empty list. A token with no match leaves the result empty for the
        /// rest of the query.
        /// </summary>
        internal ICollection<T> Find(string text)
        {
            ISet<T> result = null;
            foreach (string token in Tokenizer.Parse(text))
            {
                ISet<T> elements = new HashSet<T>(IdentityComparer<T>.Instance);
                int startIndex = FindStartIndex(token);
                for (int i = startIndex; i < dictionary.Count && dictionary.Keys[i].StartsWith(token, StringComparison.Ordinal); i++)
                    foreach (T element in dictionary.Values[i])
                        if (result == null || result.Contains(element))
                            elements.Add(element);
                result = elements;
            }
            if (result == null)
                return new List<T>(0);
            return result;
        }

        /// <summary>
        /// Binary search that returns the index of the key equal to value or, when there is none,
        /// the index of the first larger key. Example: keys "abba", "beat", "bee" and value "be"
        /// give 1.
        /// </summary>
        private int FindStartIndex(string value)
        {
            int left = 0, right = dictionary.Count - 1;
            while (left <= right)
            {
                int middle = left + (right - left) / 2;
                int comparison = StringComparer.Ordinal.Compare(value, dictionary.Keys[middle]);
                if (comparison < 0)
                    right = middle - 1;
                else if (comparison > 0)
                    left = middle + 1;
                else
                    return middle;
            }
            return left;
        }

        private ISet<T> GetOrCreateElementsSet(string key)
        {
            if (!dictionary.TryGetValue(key, out ISet<T> ret))
            {
                ret = new HashSet<T>(IdentityComparer<T>.Instance);
                dictionary.Add(key, ret);
            }
            return ret;
        }

        private ISet<string> GetOrCreateTokensSet(T element)
        {
            if (!reversed.TryGetValue(element, out ISet<string> ret))
            {
                ret = new HashSet<string>(StringComparer.Ordinal);
                reversed.Add(element, ret);
            }
            return ret;
        }
    }

    internal static class Tokenizer
    {
        /// <summary>
        /// Decomposes accented letters and lowercases before scanning, so accents become
        /// non-spacing marks, which are skipped without ending a token. Every other character that
        /// is not a letter or digit splits tokens. Example: "Café-Bar" gives "cafe" and "bar". A
        /// surrogate pair is handled as a single character.
        /// </summary>
        internal static IEnumerable<string> Parse(string text)
        {
            text = text.Normalize(System.Text.NormalizationForm.FormD).ToLowerInvariant();
            System.Text.StringBuilder builder = new System.Text.StringBuilder(text.Length);
            int i = 0;
            while (i < text.Length)
            {
                int count = char.IsHighSurrogate(text, i) ? 2 : 1;
                if (char.IsLetterOrDigit(text, i))
                    builder.Append(text, i, count);
                else if (builder.Length > 0 && char.GetUnicodeCategory(text, i) != System.Globalization.UnicodeCategory.NonSpacingMark)
                {
                    yield return builder.ToString();
                    builder.Length = 0;
                }
                i += count;
            }
            if (builder.Length > 0)
            {
                yield return builder.ToString();
            }
        }
    }

    /// <summary>
    /// Reference equality with the runtime identity hash, ignoring any Equals or GetHashCode
    /// overrides on T.
    /// </summary>
    internal sealed class IdentityComparer<T> : IEqualityComparer<T>
    {
        internal static IdentityComparer<T> Instance
        {
            get { return IdentityComparer<T>.instance; }
        }

        public bool Equals(T x, T y)
        {
            return ReferenceEquals(x, y);
        }

        public int GetHashCode(T obj)
        {
            return RuntimeHelpers.GetHashCode(obj);
        }

        private static readonly IdentityComparer<T> instance = new IdentityComparer<T>();

        private IdentityComparer() { }
    }
}
