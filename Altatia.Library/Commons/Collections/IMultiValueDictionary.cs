namespace Altatia.Commons.Collections
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Interface for multi value dictionaries.
    /// Holds few useful properties and methods for multi value dictionaries
    /// </summary>
    /// <typeparam name="TKey">Type of keys stored in the dictionary</typeparam>
    /// <typeparam name="TValue">Type of values stored in the dictionary</typeparam>
    public interface IMultiValueDictionary<TKey, TValue>
    {
        /// <summary>
        /// Gets a <see cref="System.Int32"/> value which represents
        /// the number of elements stored in the multi value dictionary.
        /// </summary>
        int Count { get; }

        /// <summary>
        /// Gets an <see cref="System.Collections.Generic.IEnumerable{TValue}"/> that represents
        /// the collection of all mapped values currently stored in the multi value dictionary.
        /// </summary>
        IEnumerable<TValue> Values { get; }

        /// <summary>
        /// Gets an <see cref="System.Collections.Generic.IEnumerable{T}"/> that represents
        /// the collection of all values mapped to the given key in the multi value dictionary.
        /// </summary>
        /// <param name="key">Key to the values collection of which to retrieve.</param>
        /// <returns>An <see cref="System.Collections.Generic.IEnumerable{TValue}"/> that represents
        /// all values mapped to the given key in the multi value dictionary.</returns>
        IEnumerable<TValue> this[TKey key] { get; }

        /// <summary>
        /// Gets an <see cref="System.Collections.Generic.IEnumerable{TValue}"/> that represents
        /// the collection of all values mapped to all given keys in the multi value dictionary.
        /// </summary>
        /// <param name="keys">Keys to the values collection of which to retrieve.</param>
        /// <returns>An <see cref="System.Collections.Generic.IEnumerable{TValue}"/> that represents
        /// all values mapped to the given keys in the multi value dictionary.</returns>
        IEnumerable<TValue> this[IEnumerable<TKey> keys] { get; }

        /// <summary>
        /// Gets an <see cref="System.Collections.Generic.IEnumerable{T}"/> that represents
        /// the collection of all keys mapping the given value in the multi value dictionary.
        /// </summary>
        /// <param name="value">Value to the keys collection of which to retrieve.</param>
        /// <returns>An <see cref="System.Collections.Generic.IEnumerable{T}"/> that represents
        /// all keys mapping the given value in the dictionary.</returns>
        IEnumerable<TKey> this[TValue value] { get; }

        /// <summary>
        /// Gets a <see cref="System.Int32"/> value which represents the number of elements
        /// stored in multi value dictionary under the given key.
        /// </summary>
        /// <param name="key">Key to the value count of which to retrieve.</param>
        /// <returns>A <see cref="System.Int32"/> value which represents the number of values
        /// stored in the multi value dictionary under the given key.</returns>
        int CountValues(TKey key);

        /// <summary>
        /// Gets a <see cref="System.Int32"/> value which represents the number of elements
        /// stored in the mapping under all of the given keys. Each value is counted
        /// only one time.
        /// </summary>
        /// <param name="keys">Keys to the sum of the values of which to retrieve.</param>
        /// <returns>
        /// A <see cref="System.Int32"/> value which represents the total number of values
        /// stored in multi value dictionary under the given key.
        /// </returns>
        int CountValues(IEnumerable<TKey> keys);

        /// <summary>
        /// Checks if the collection contains at least one value mapped to the given
        /// key.
        /// </summary>
        /// <param name="key">Key to the value of which to check.</param> 
        /// <returns>
        /// A <see cref="System.Boolean"/> value specifying whether
        /// the multi value dictionary contains a value under the given key.
        /// </returns>
        bool Contains(TKey key);

        /// <summary>
        /// Checks if the dictionary contains at least one value mapped to
        /// one of the given keys.
        /// </summary>
        /// <param name="keys">Keys to the value of which to check.</param>
        /// <returns>
        /// A <see cref="System.Boolean"/> value specifying whether
        /// the mapping contains a value under one of the given keys.
        /// </returns>
        bool Contains(IEnumerable<TKey> keys);

        /// <summary>
        /// Inserts a new value in the dictionary under the given key.
        /// A value is stored only once under one key.
        /// </summary>
        /// <param name="key">Key under which to store the value.</param>
        /// <param name="value">Value to store in the dictionary.</param>
        void Insert(TKey key, TValue value);

        /// <summary>
        /// Removes the given value from all keys in the collection.
        /// If a key has no other values after removal, it is also removed from the
        /// collection.
        /// </summary>
        /// <param name="value">Value to be removed from the collection.</param>
        /// <returns>
        /// A <see cref="System.Boolean"/> value specifying if
        /// any value was removed.
        /// </returns>    
        bool Remove(TValue value);
           
        /// <summary>
        /// Removes all keys and values from the collection.
        /// </summary>
        void Clear();

    }
}
