using System.Collections.Generic;
using Altatia.Commons.Collections;

namespace Altatia.Backend.Executors.Queue
{
    /// <summary>
    /// Tells Pool.Append how to place elements in shuffle mode. UNSPECIFIED may also replace the
    /// current element, KEEP_CURRENT keeps it, and KEEP_ALL keeps the given order.
    /// </summary>
    enum Order
    {
        UNSPECIFIED,
        KEEP_CURRENT,
        KEEP_ALL,
    }

    /// <summary>
    /// Queue that handles playback of song files.
    /// </summary>
    sealed class SongQueue
    {
        /// <summary>
        /// Actual is the round being played. Future holds the same files for the next round and
        /// takes over when actual runs out under repeat.
        /// </summary>
        private Pool<string> actual;
        private Pool<string> future;

        private bool shuffle;
        private bool repeat;

        // Specifies whether to use the KEEP_CURRENT policy or not.
        private bool weak;

        /// <summary>
        /// Creates an empty song queue.
        /// </summary>
        public SongQueue()
        {
            actual = new Pool<string>();
            future = new Pool<string>();

            shuffle = false;
            repeat = false;

            weak = false;
        }

        /// <summary>
        /// Gets a path to the previously played song.
        /// </summary>
        /// <remarks>
        /// Returns <code>null</code> if there is no such song.
        /// </remarks>
        public string Previous => actual.Predecessor;

        /// <summary>
        /// Gets a path to the currently played song.
        /// </summary>
        /// <remarks>
        /// Returns <code>null</code> if there is no such song.
        /// </remarks>
        public string Current => actual.Current;

        /// <summary>
        /// Gets a path to the next song.
        /// </summary>
        /// <remarks>
        /// Returns <code>null</code> if there is no next song.
        /// </remarks>
        public string Next
        {
            get
            {
                string next = actual.Successor;

                if (next == null)
                {
                    // At the end with repeat, the next song is the first one of the following
                    // round.
                    return repeat ? future.Current : null;
                }

                return next;
            }
        }

        /// <summary>
        /// Gets a path to all songs in the queue.
        /// </summary>
        public IReadOnlyList<string> Enqueued => actual.Enqueued;

        /// <summary>
        /// Disables or enables shuffle mode.
        /// </summary>
        /// <remarks>
        /// Setting the shuffle to <code>false</code> does not mean that songs would become
        /// rearranged in some random order. It simply says to add new song filenames into the queue
        /// in a non-random order.
        /// </remarks>
        public bool Shuffle
        {
            get { return shuffle; }
            set
            {
                // Only later appends follow the new mode. Songs already queued keep their order.
                actual.Shuffle = value;
                future.Shuffle = value;

                shuffle = value;
            }
        }

        /// <summary>
        /// Disables or enables repeat mode.
        /// </summary>
        public bool Repeat
        {
            get { return repeat; }
            set { repeat = value; }
        }

        /// <summary>
        /// Resets the queue and inserts a list of song filenames into it.
        /// </summary>
        /// <param name="files">List of song filenames.</param>
        /// <param name="order">Specifies what to do with any previously played song.</param>
        public void Set(IList<string> files, Order order)
        {
            actual.Clear();
            actual.Append(files, order);

            future.Clear();
            // The next round is always fully mixed in shuffle mode, whatever order is given.
            future.Append(files, Order.UNSPECIFIED);

            // Only a start chosen with KEEP_CURRENT makes the next Add rebuild the queue.
            weak = order == Order.KEEP_CURRENT;
        }

        /// <summary>
        /// Resets the queue, inserts a list of song filenames into it and starts it at the given one.
        /// </summary>
        /// <remarks>
        /// In order, the songs before the given one count as played; in shuffle mode the others follow in random order
        /// unless the order is <see cref="Order.KEEP_ALL"/>.
        /// </remarks>
        /// <param name="files">List of song filenames.</param>
        /// <param name="start">Index of the song to start with.</param>
        /// <param name="order">Specifies what to do with any previously played song.</param>
        public void Set(IList<string> files, int start, Order order)
        {
            List<string> ordered = new List<string>(files);

            // The start file is moved to the front, so KEEP_CURRENT keeps it current while the
            // rest is mixed behind it. For example, files [a, b, c] with start 1 become [b, a, c]
            // with start 0. Here start must index into files, or RemoveAt throws.
            if (shuffle && order != Order.KEEP_ALL)
            {
                ordered.RemoveAt(start);
                ordered.Insert(0, files[start]);
                start = 0;
            }

            Set(ordered, order);

            // In order, the earlier files count as played. Next stops at the last file, so a start
            // beyond the end leaves the last one current.
            for (; start > 0; start--)
            {
                actual.Next();
            }
        }

        /// <summary>
        /// Appends more song filenames to the queue.
        /// </summary>
        /// <param name="files">List of song filenames.</param>
        public void Add(IList<string> files)
        {
            // After a start with KEEP_CURRENT, actual keeps only the current song followed by the
            // new files. Future holds the songs played so far plus the new files. Clearing actual
            // also drops its history.
            if (weak)
            {
                string current = actual.Current;
                IReadOnlyList<string> old = actual.Done;

                actual.Clear();

                if (current != null)
                {
                    actual.Append(Enumerables.Singleton(current), Order.KEEP_CURRENT);
                }

                actual.Append(files, Order.KEEP_CURRENT);

                future.Clear();
                future.Append(old, Order.UNSPECIFIED);
                future.Append(files, Order.UNSPECIFIED);

                // The rebuild happens on the first Add only.
                weak = false;
            }
            else
            {
                actual.Append(files, Order.KEEP_CURRENT);
                future.Append(files, Order.UNSPECIFIED);
            }
        }

        /// <summary>
        /// Clears the queue.
        /// </summary>
        public void Clear()
        {
            actual.Clear();
            future.Clear();
        }

        /// <summary>
        /// Rolls the queue back.
        /// </summary>
        /// <returns>Returns <code>true</code> if the queue can be rolled back.</returns>
        public bool Backward()
        {
            return actual.Previous();
        }

        /// <summary>
        /// Advances the queue.
        /// </summary>
        /// <returns>Returns <code>true</code> if the queue can be advanced.</returns>
        public bool Forward()
        {
            if (actual.Next())
            {
                return true;
            }

            if (!repeat)
            {
                return false;
            }

            // An empty next round means there is nothing to repeat.
            if (future.Current == null)
            {
                return false;
            }

            // Taken before the swap, so going back from the first song of the new round reaches
            // the previous round.
            future.ApplyHistoryOf(actual);

            actual = future;
            // A fresh duplicate mixes the following round anew in shuffle mode.
            future = future.Duplicate();

            weak = false;
            return true;
        }
    }
}
