/*
 * Supplies the base multi-value dictionary with a sorted set for each key, ordered by the comparer
 * given at construction, so each key's values enumerate in that order.
 */
namespace Altatia.Commons.Collections
{
    using System.Collections.Generic;

    public sealed class SortedMultiValueDictionary<TKey, TValue> : AbstractMultiValueDictionary<TKey, TValue>
    {
        readonly IComparer<TValue> comparer;

        public SortedMultiValueDictionary(IComparer<TValue> valueComparer)
        {
            this.comparer = valueComparer;
        }

        protected override ISet<TValue> CreateNewSet()
        {
            return new SortedSet<TValue>(this.comparer);
        }
    }
}
