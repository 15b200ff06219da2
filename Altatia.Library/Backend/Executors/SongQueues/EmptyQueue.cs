using System.Collections.Generic;

namespace Altatia.Backend.Executors.SongQueues
{
    /// <summary>
    ///     Implementation of <see cref="ISongQueue" />. No songs appended.
    /// </summary>
    internal sealed class EmptyQueue : ISongQueue
    {
        /// <summary>
        ///     Whether to shuffle songs or not.
        /// </summary>
        private bool shuffle;

        /// <summary>
        ///     Whether to repeat or not.
        /// </summary>
        private bool repeat;

        /// <summary>
        ///     Creates new instance of <see cref="EmptyQueue" />.
        /// </summary>
        /// <param name="shuffle">Whether to shuffle songs or not.</param>
        /// <param name="repeat">Whether to repeat songs or not.</param>
        internal EmptyQueue(bool shuffle, bool repeat)
        {
            this.shuffle = shuffle;
            this.repeat = repeat;
        }

        #region ISongQueue Members

        /// <seealso cref="ISongQueue.Previous" />
        public string Previous
        {
            get { return null; }
        }

        /// <seealso cref="ISongQueue.Current" />
        public string Current
        {
            get { return null; }
        }

        /// <seealso cref="ISongQueue.Next" />
        public string Next
        {
            get { return null; }
        }

        /// <seealso cref="ISongQueue.AsEmpty" />
        public ISongQueue AsEmpty()
        {
            return this;
        }

        /// <seealso cref="ISongQueue.WithFiles" />
        public ISongQueue WithFiles(IList<string> files, bool weak, bool append)
        {
            // An empty file list keeps this same queue, so shuffle and repeat set on it stay in
            // effect until files arrive.
            if (files.Count == 0)
            {
                return this;
            }

            // The files become both the play order and the enqueued list that repeat refills from.
            // The append flag has no effect here, and a shuffled queue starts at the first file
            // only when weak.
            return shuffle
                ? new RandomQueue(new List<string>(), files, files, weak, repeat, weak)
                : (ISongQueue) new OrderedQueue(new List<string>(), files, files, weak, repeat);
        }

        /// <seealso cref="ISongQueue.WithShuffle" />
        public ISongQueue WithShuffle(bool shuffle)
        {
            // This changes this instance and returns it, so callers holding the old reference see
            // the new state.
            this.shuffle = shuffle;
            return this;
        }

        /// <seealso cref="ISongQueue.WithRepeat" />
        public ISongQueue WithRepeat(bool repeat)
        {
            this.repeat = repeat;
            return this;
        }

        /// <seealso cref="ISongQueue.Back" />
        public bool Back()
        {
            return false;
        }

        /// <seealso cref="ISongQueue.Forward" />
        public bool Forward()
        {
            return false;
        }

        #endregion
    }
}
