namespace Altatia.Commons.Collections
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    public static class Enumerables
    {
        private static class EmptyEnumerable<T>
        {
            /// <summary>
            /// One shared zero-length array exists per element type, so nothing can be stored in
            /// it.
            /// </summary>
            public static readonly T[] Instance = new T[0];
        }

        /// <summary>
        /// Gets an empty <see cref="System.Collections.Generic.IEnumerable{T}"/> implementation.
        /// </summary>
        /// <typeparam name="T">Type of the elements of the collection</typeparam>
        /// <returns>An <see cref="System.Collections.Generic.IEnumerable{T}"/> implementation that represents an empty collection.</returns>
        public static IEnumerable<T> Empty<T>()
        {
            return EmptyEnumerable<T>.Instance;
        }

        /// <summary>
        /// Gets an <see cref="System.Collections.Generic.IEnumerable{T}"/> that represents a collection with just one element.
        /// </summary>
        /// <typeparam name="T">Type of the element of the collection</typeparam>
        /// <param name="element">Element stores in the collection.</param>
        /// <returns>An <see cref="System.Collections.Generic.IEnumerable{T}"/> implementation that represents a collection specifed element.</returns>
        public static IEnumerable<T> Singleton<T>(T element)
        {
            return new T[] { element };
        }

        /// <summary>
        /// Checks whether the given <see cref="System.Collections.Generic.IEnumerable{T}"/> is an empty collection.
        /// </summary>
        /// <typeparam name="T">The type of the object</typeparam>
        /// <param name="enumerable">The coolection to be checked.</param>
        /// <returns>A <see cref="System.Boolean"/> result speciying whether the collection is empty.</returns>
        public static bool IsEmpty<T>(this IEnumerable<T> enumerable)
        {
            // This reads at most one element, so it also works on endless sequences. A null
            // argument throws.
            using (var enumerator = enumerable.GetEnumerator())
                return !enumerator.MoveNext();
        }

        /// <summary>
        /// Checks whether the given <see cref="System.Collections.Generic.IEnumerable{T}"/> is a singleton collection.
        /// </summary>
        /// <typeparam name="T">The type of the object</typeparam>
        /// <param name="enumerable">The coolection to be checked.</param>
        /// <returns>A <see cref="System.Boolean"/> result speciying whether the collection is a singleton.</returns>
        public static bool IsSingleton<T>(this IEnumerable<T> enumerable)
        {
            // This reads at most two elements.
            using (var enumerator = enumerable.GetEnumerator())
                return enumerator.MoveNext() && !enumerator.MoveNext();
        }

        /// <summary>
        /// Gets the first element in the collection.
        /// </summary>
        /// <typeparam name="T">The type of the collection</typeparam>
        /// <param name="enumerable">The collection of which to retrieve the first element.</param>
        /// <returns>The first element, or the default value if the collection is empty.</returns>
        public static T GetFirst<T>(this IEnumerable<T> enumerable)
        {
            // An empty sequence and a first element equal to default(T) give the same result.
            using (var enumerator = enumerable.GetEnumerator())
                return enumerator.MoveNext() ? enumerator.Current : default(T);
        }

        /// <summary>
        /// Gets the number of elements in the collection.
        /// </summary>
        /// <typeparam name="T">The type of the collection</typeparam>
        /// <param name="enumerable">The collection of which to count the elements.</param>
        /// <returns>The number of elements in the collection.</returns>
        public static int Count<T>(this IEnumerable<T> enumerable)
        {
            // This always walks the whole sequence, even when it is a collection that knows its
            // count, and it never returns for an endless sequence.
            using (var enumerator = enumerable.GetEnumerator())
            {
                var count = 0;

                while (enumerator.MoveNext())
                {
                    count++;
                }

                return count;
            }
        }

        /// <summary>
        /// Checks if two collection are equals by comparing each element in the collections.
        /// </summary>
        /// <typeparam name="T">Type of the elements in the collection</typeparam>
        /// <param name="first">First collection to be checked</param>
        /// <param name="second">Second collection to be checked</param>
        /// <returns><see cref="System.Boolean"/> value specifying whether the given collections are equal</returns>
        public static bool Equals<T>(IEnumerable<T> first, IEnumerable<T> second)
        {                  
            // Two null references, or one shared instance, are equal without any enumeration.
            if(first == second)
            {
                return true;
            }

            if(first == null || second == null)
            {
                return false;
            }

            using (var firstEnumerator = first.GetEnumerator())
            using (var secondEnumerator = second.GetEnumerator())
            {
                while (firstEnumerator.MoveNext()) // move while there are equal elements
                {
                    // Elements are compared in order with object.Equals, so {1,2} and {2,1} differ
                    // while two nulls match.
                    if (!secondEnumerator.MoveNext() || !object.Equals(firstEnumerator.Current, secondEnumerator.Current)) // there are less or non-equal elements
                        return false;

                }

                // The first sequence has ended, so they are equal only if the second has ended
                // too.
                return !secondEnumerator.MoveNext(); // if second has more elements false otherwise all were equal true
            }
        }
    }
}
