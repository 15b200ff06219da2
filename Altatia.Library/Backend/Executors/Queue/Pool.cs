using System;
using System.Collections.Generic;

namespace Altatia.Backend.Executors.Queue
{
    /// <summary>
    /// Pool of elements played one after another, in the order of appending or in random order.
    /// </summary>
    sealed class Pool<T> where T : class
    {
        /// <summary>
        /// Shared by all pools. Random is not thread-safe, so every use locks it.
        /// </summary>
        private static readonly Random random = new Random();

        private readonly List<T> items;
        private List<T> history;
        /// <summary>
        /// Index of the current element in items, and -1 only while items is empty. The history
        /// holds the elements played before items[0].
        /// </summary>
        private int position;

        private bool shuffle;

        /// <summary>
        /// Creates an empty pool.
        /// </summary>
        public Pool()
        {
            items = new List<T>();
            history = new List<T>();
            position = -1;

            shuffle = false;
        }

        /// <summary>
        /// Gets the element played before the current one.
        /// </summary>
        /// <remarks>
        /// Returns <code>null</code> if there is no such element.
        /// </remarks>
        public T Predecessor => position > 0 ? items[position - 1] : (history.Count > 0 ? history[history.Count - 1] : null);

        /// <summary>
        /// Gets the current element.
        /// </summary>
        /// <remarks>
        /// Returns <code>null</code> if the pool is empty.
        /// </remarks>
        public T Current => position >= 0 ? items[position] : null;

        /// <summary>
        /// Gets the element after the current one.
        /// </summary>
        /// <remarks>
        /// Returns <code>null</code> if there is no such element.
        /// </remarks>
        public T Successor => position + 1 < items.Count ? items[position + 1] : null;

        /// <summary>
        /// Gets all elements of the pool in the order of playing.
        /// </summary>
        public IReadOnlyList<T> Enqueued => new List<T>(items);

        /// <summary>
        /// Gets the played elements up to the current one, the current one included.
        /// </summary>
        public IReadOnlyList<T> Done
        {
            get
            {
                List<T> done = new List<T>(history);
                // With position -1 in an empty pool, GetRange takes nothing.
                done.AddRange(items.GetRange(0, position + 1));
                return done;
            }
        }

        /// <summary>
        /// Disables or enables appending in random order.
        /// </summary>
        public bool Shuffle
        {
            get { return shuffle; }
            set { shuffle = value; }
        }

        /// <summary>
        /// Removes all elements and the history.
        /// </summary>
        public void Clear()
        {
            items.Clear();
            history.Clear();
            position = -1;
        }

        /// <summary>
        /// Appends elements to the pool.
        /// </summary>
        /// <param name="elements">Elements to append.</param>
        /// <param name="order">
        /// In shuffle mode, <see cref="Order.UNSPECIFIED"/> mixes the elements among the current and the following ones,
        /// <see cref="Order.KEEP_CURRENT"/> among the following ones (the first element becomes the current one in an empty pool),
        /// <see cref="Order.KEEP_ALL"/> appends them in their order.
        /// </param>
        public void Append(IEnumerable<T> elements, Order order)
        {
            foreach (T element in elements)
            {
                int index = items.Count;

                // Random placement needs a current element. The first element into an empty pool
                // always goes to index 0.
                if (shuffle && order != Order.KEEP_ALL && position >= 0)
                {
                    lock (random)
                    {
                        // The upper bound is exclusive, so the end stays possible. With position 2
                        // and 5 items, UNSPECIFIED picks 2 to 5 and may push the current element
                        // back, making the new one current. KEEP_CURRENT picks 3 to 5.
                        index = random.Next(order == Order.UNSPECIFIED ? position : position + 1, items.Count + 1);
                    }
                }

                items.Insert(index, element);

                // Insertions never move position, so an element inserted at position becomes the
                // current one.
                if (position < 0)
                {
                    position = 0;
                }
            }
        }

        /// <summary>
        /// Rolls the pool back to the previous element.
        /// </summary>
        /// <returns>Returns <code>true</code> if there is a previous element.</returns>
        public bool Previous()
        {
            if (position > 0)
            {
                position--;
                return true;
            }

            // An empty pool takes nothing from the history.
            if (position < 0 || history.Count == 0)
            {
                return false;
            }

            // The last played element moves to the front while position stays 0, so it becomes the
            // current one.
            items.Insert(0, history[history.Count - 1]);
            history.RemoveAt(history.Count - 1);
            return true;
        }

        /// <summary>
        /// Advances the pool to the next element.
        /// </summary>
        /// <returns>Returns <code>true</code> if there is a next element.</returns>
        public bool Next()
        {
            if (position + 1 < items.Count)
            {
                position++;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Takes the played elements of another pool as the history before this pool.
        /// </summary>
        /// <param name="pool">Pool played before this one.</param>
        public void ApplyHistoryOf(Pool<T> pool)
        {
            // Done of the other pool already holds that pool's own history, so the history grows
            // with every round.
            history = new List<T>(pool.Done);
        }

        /// <summary>
        /// Creates a new pool of the same elements, without history, mixed anew in shuffle mode.
        /// </summary>
        /// <returns>The new pool.</returns>
        public Pool<T> Duplicate()
        {
            Pool<T> duplicate = new Pool<T>();
            duplicate.Shuffle = shuffle;
            // UNSPECIFIED into an empty pool lets shuffle mode move even the first element.
            duplicate.Append(items, Order.UNSPECIFIED);
            return duplicate;
        }
    }
}
