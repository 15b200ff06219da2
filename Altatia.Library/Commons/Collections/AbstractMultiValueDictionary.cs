namespace Altatia.Commons.Collections
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Keeps every key-value pair in two maps that mirror each other: value v is in mapping[k]
    /// exactly when k is in reversed[v]. Every mutating method updates both maps, and a lookup can
    /// use either side.
    /// </summary>
    public abstract class AbstractMultiValueDictionary<TKey, TValue> 
        : IMultiValueDictionary<TKey, TValue>
    {
        /// <summary>
        /// Each key's set comes from CreateNewSet, so the subclass decides how values under one key
        /// are ordered and compared.
        /// </summary>
        private readonly IDictionary<TKey, ISet<TValue>> mapping;

        /// <summary>
        /// The key sets here are always HashSets, whatever CreateNewSet returns.
        /// </summary>
        private readonly IDictionary<TValue, ISet<TKey>> reversed;

        /// <summary>
        /// Being internal, this constructor can only be called by subclasses in the same assembly.
        /// </summary>
        internal AbstractMultiValueDictionary()
        {
            this.mapping = new Dictionary<TKey, ISet<TValue>>();
            this.reversed = new Dictionary<TValue, ISet<TKey>>();
        }

        /// <summary>
        /// Gets a <see cref="System.Int32"/> value which represents
        /// the number of elements stored in the mapping.
        /// </summary>
        public int Count
        {
            get
            {
                // This counts distinct values, not pairs. Insert(a, 1) then Insert(b, 1) gives a
                // Count of 1.
                return reversed.Count;
            }
        }

        /// <summary>
        /// Gets an <see cref="System.Collections.Generic.IEnumerable{T}"/> that represents
        /// the collection of all mapped values currently stored in the dictionary.
        /// </summary>
        public IEnumerable<TValue> Values
        {
            get
            {
                return this.reversed.Keys;
            }
        }

        /// <summary>
        /// Gets an <see cref="System.Collections.Generic.IEnumerable{T}"/> that represents
        /// the collection of all values mapped to the given key in the dictionary.
        /// </summary>
        /// <param name="key">Key to the values collection of which to retrieve.</param>
        /// <returns>An <see cref="System.Collections.Generic.IEnumerable{T}"/> that represents
        /// all values mapped to the given key in the collection.</returns>
        public IEnumerable<TValue> this[TKey key]
        {
            get
            {
                if (key == null) throw new ArgumentNullException("key");

                ISet<TValue> values;
                // A missing key returns an empty sequence instead of null. A found key returns the
                // stored set itself, so later inserts and removals show through it.
                if (!mapping.TryGetValue(key, out values))
                    return Enumerables.Empty<TValue>();

                return values;
            }
        }

        /// <summary>
        /// Gets an <see cref="System.Collections.Generic.IEnumerable{T}"/> that represents
        /// the collection of all values mapped to all given keys in the dictionary.
        /// </summary>
        /// <param name="keys">Keys to the values collection of which to retrieve.</param>
        /// <returns>An <see cref="System.Collections.Generic.IEnumerable{T}"/> that represents
        /// all values mapped to the given keys in the mapping.</returns>
        public IEnumerable<TValue> this[IEnumerable<TKey> keys]
        {
            get
            {
                // A value mapped under several of the keys appears once. An empty keys sequence
                // gives an empty set. A null key throws from the single-key indexer.
                var results = new HashSet<TValue>();

                foreach (var key in keys)
                {
                    results.UnionWith(this[key]);
                }

                return results;
            }
        }

        /// <summary>
        /// Gets an <see cref="System.Collections.Generic.IEnumerable{T}"/> that represents
        /// the collection of all keys mapping the given value in the dictionary.
        /// </summary>
        /// <param name="value">Value to the keys collection of which to retrieve.</param>
        /// <returns>An <see cref="System.Collections.Generic.IEnumerable{T}"/> that represents
        /// all keys mapping the given value in the dictionary.</returns>
        public IEnumerable<TKey> this[TValue value]
        {
            get
            {
                if (value == null)
                    throw new ArgumentNullException("value");

                ISet<TKey> keys;
                // A missing value returns an empty sequence. A found value returns the stored key
                // set itself.
                if (!reversed.TryGetValue(value, out keys))
                    return Enumerables.Empty<TKey>();

                return keys;
            }
        }

        /// <summary>
        /// Gets a <see cref="System.Int32"/> value which represents the number of elements
        /// stored in the mapping under the given key.
        /// </summary>
        /// <param name="key">Key to the value count of which to retrieve.</param>
        /// <returns>A <see cref="System.Int32"/> value which represents the number of values
        /// stored in the dictionary under the given key.</returns>
        public int CountValues(TKey key)
        {
            if (key == null)
                throw new ArgumentNullException("key");

            ISet<TValue> values;
            if (!mapping.TryGetValue(key, out values))
                return 0;

            return values.Count;
        }

        /// <summary>
        /// Gets a <see cref="System.Int32"/> value which represents the number of elements
        /// stored in the mapping under all of the given keys. Each value is counted
        /// only one time.
        /// </summary>
        /// <param name="keys">Keys to the sum of the values of which to retrieve.</param>
        /// <returns>
        /// A <see cref="System.Int32"/> value which represents the total number of values
        /// stored in the dictionary under the given key.
        /// </returns>
        public int CountValues(IEnumerable<TKey> keys)
        {
            // This takes the union before counting. With a->{1,2} and b->{2,3}, keys {a,b} give 3,
            // not 4.
            var values = new HashSet<TValue>();

            foreach (var key in keys)
            {
                // A null key throws only when the loop reaches it.
                if (key == null)
                    throw new ArgumentNullException("key");

                ISet<TValue> localValues;
                if (mapping.TryGetValue(key, out localValues))
                    values.UnionWith(localValues);
            }

            return values.Count;
        }

        /// <summary>
        /// Checks if the collection contains at least one value mapped to the given
        /// key.
        /// </summary>
        /// <param name="key">Key to the value of which to check.</param> 
        /// <returns>
        /// A <see cref="System.Boolean"/> value specifying whether
        /// the dictionary contains a value under the given key.
        /// </returns>
        public bool Contains(TKey key)
        {
            if (key == null)
                throw new ArgumentNullException("key");

            // Remove drops keys whose set has emptied, so a key that is present always has at
            // least one value.
            return mapping.ContainsKey(key);
        }

        /// <summary>
        /// Checks if the dictionary contains at least one value mapped to
        /// one of the given keys.
        /// </summary>
        /// <param name="keys">Keys to the value of which to check.</param>
        /// <returns>
        /// A <see cref="System.Boolean"/> value specifying whether
        /// the mapping contains a value under one of the given keys.
        /// </returns>
        public bool Contains(IEnumerable<TKey> keys)
        {
            // This returns on the first key found, so a null key after that key is never checked.
            // An empty sequence gives false.
            foreach (var key in keys)
                if (Contains(key)) return true;

            return false;
        }

        /// <summary>
        /// Inserts a new value in the dictionary under the given key.
        /// A value is stored only once under one key.
        /// </summary>
        /// <param name="key">Key under which to store the value.</param>
        /// <param name="value">Value to store in the dictionary.</param>
        public void Insert(TKey key, TValue value)
        {
            if (key == null)
                throw new ArgumentNullException("key");
            if (value == null)
                throw new ArgumentNullException("value");

            ISet<TValue> values;
            // The set is created only on the key's first insert.
            if (!mapping.TryGetValue(key, out values))
            {
                values = this.CreateNewSet();
                mapping[key] = values;
            }

            // Inserting the same pair again is a no-op on both maps.
            values.Add(value);

            ISet<TKey> keys;
            if (!reversed.TryGetValue(value, out keys))
            {
                keys = new HashSet<TKey>();
                reversed[value] = keys;
            }

            keys.Add(key);
        }

        /// <summary>
        /// Removes the given value from all keys in the collection.
        /// If a key has no other values after removal, it is also removed from the
        /// collection.
        /// </summary>
        /// <param name="value">Value to be removed from the dictionary.</param>
        /// <returns>
        /// A <see cref="System.Boolean"/> value specifying if
        /// any value was removed.
        /// </returns>    
        public bool Remove(TValue value)
        {
            if (value == null)
                throw new ArgumentNullException("value");

            ISet<TKey> keys;
            if (reversed.TryGetValue(value, out keys))
            {
                // The value's entry goes first. The key set was captured beforehand, so the loop
                // can still use it.
                this.reversed.Remove(value);

                foreach (var key in keys)
                {
                    ISet<TValue> values;
                    if (mapping.TryGetValue(key, out values))
                    {
                        values.Remove(value);

                        // An emptied key is removed so that Contains(key) and the key indexer
                        // treat it as absent.
                        if (values.Count == 0)
                        {
                            mapping.Remove(key);
                        }
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Removes all keys and values from the collection.
        /// </summary>
        public void Clear()
        {
            // Both maps are cleared together to keep them mirrored.
            this.mapping.Clear();
            this.reversed.Clear();
        }

        /// <summary>
        /// This is called once for each new key. The returned set must be empty and writable.
        /// </summary>
        protected abstract ISet<TValue> CreateNewSet();
    }
}
