/*
 * Supplies the base multi-value dictionary with a hash set for each key's values, so the values
 * under a key keep no set order.
 */
namespace Altatia.Commons.Collections
{
    using System.Collections.Generic;

    public sealed class HashMultiValueDictionary<TKey, TValue> : AbstractMultiValueDictionary<TKey, TValue>
    {
        protected override ISet<TValue> CreateNewSet()
        {
            return new HashSet<TValue>();
        }
    }
}
