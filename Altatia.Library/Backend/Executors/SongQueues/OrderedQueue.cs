using System.Collections.Generic;

namespace Altatia.Backend.Executors.SongQueues
{
    /// <summary>
    ///     Implementation of <see cref="ISongQueue" />. Does not shuffle songs. Uses simple <code>List</code>.
    /// </summary>
    internal sealed class OrderedQueue : ISongQueue
    {
        /// <summary>
        ///     List of previously played songs.
        /// </summary>
        private readonly List<string> history;

        /// <summary>
        ///     Translated enqueued list of songs.
        /// </summary>
        private readonly List<string> actual;

        /// <summary>
        ///     List of manual added songs.
        /// </summary>
        private readonly List<string> enqueued;

        /// <summary>
        ///     Whether queue will only grow up to the new song added or not with <code>WithFiles</code>.
        /// </summary>
        private bool weak;

        /// <summary>
        ///     Whether to repeat on end.
        /// </summary>
        private bool repeat;

        /// <summary>
        ///     Creates new instance of <see cref="OrderedQueue" />.
        /// </summary>
        /// <param name="history">Song history.</param>
        /// <param name="actual">Current queue.</param>
        /// <param name="enqueued">Enqueued list.</param>
        /// <param name="weak">Weak state. Grow up to the song on new song added.</param>
        /// <param name="repeat">Whether to repeat queue on end or not.</param>
        internal OrderedQueue(IList<string> history, IList<string> actual, IList<string> enqueued, bool weak, bool repeat)
        {
            // All three lists are copied, so queues converted into one another never share list
            // state.
            this.history = new List<string>(history);
            this.actual = new List<string>(actual);
            this.enqueued = new List<string>(enqueued);
            this.weak = weak;
            this.repeat = repeat;
        }

        #region ISongQueue Members

        /// <seealso cref="ISongQueue.Previous" />
        public string Previous
        {
            get { return history.Count > 0 ? history[history.Count - 1] : null; }
        }

        /// <seealso cref="ISongQueue.Current" />
        public string Current
        {
            // The current song is always at index 0 of actual, and the upcoming songs follow it in
            // play order.
            get { return actual.Count > 0 ? actual[0] : null; }
        }

        /// <seealso cref="ISongQueue.Next" />
        public string Next
        {
            get
            {
                if (actual.Count > 1)
                {
                    return actual[1];
                }
                else
                {
                    // With at most one song left, the next song under repeat is the first enqueued
                    // one, because Forward refills actual from enqueued.
                    return repeat ? enqueued[0] : null;
                }
            }
        }

        /// <seealso cref="ISongQueue.AsEmpty" />
        public ISongQueue AsEmpty()
        {
            return new EmptyQueue(false, repeat);
        }

        /// <seealso cref="ISongQueue.WithFiles" />
        public ISongQueue WithFiles(IList<string> files, bool weak, bool append)
        {
            if (files.Count == 0)
            {
                // Appending nothing keeps this queue. Replacing with nothing gives an empty queue
                // with shuffle off.
                return append ? this : (ISongQueue) new EmptyQueue(false, repeat);
            }

            if (append)
            { 
                if (this.weak)
                {
                    // A weak queue drops its upcoming songs and removes the same count from the
                    // end of enqueued. For example, actual [a,b,c] and enqueued [x,a,b,c] give
                    // upcoming 2, so actual becomes [a] and enqueued becomes [x,a].
                    if (actual.Count > 0)
                    {
                        int upcoming = actual.Count - 1;
                        actual.RemoveRange(1, upcoming);
                        if (upcoming > enqueued.Count)
                        {
                            enqueued.Clear();
                        }
                        else
                        {
                            enqueued.RemoveRange(enqueued.Count - upcoming, upcoming);
                        }
                    }
                    else
                    {
                        enqueued.Clear();
                    }
                    // The caller's weak flag is taken only when this queue was weak. A queue that
                    // is not weak stays that way when appended to.
                    this.weak = weak;
                }

                enqueued.AddRange(files);
                actual.AddRange(files);
                return this;
            }

            // Replacing starts a new queue with empty history.
            return new OrderedQueue(new List<string>(), files, files, weak, repeat);
        }

        /// <seealso cref="ISongQueue.WithShuffle" />
        public ISongQueue WithShuffle(bool shuffle)
        {
            // fixFirst is true so the current song at index 0 stays current after shuffling.
            return shuffle ? new RandomQueue(history, actual, enqueued, weak, repeat, true) : (ISongQueue) this;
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
            if (history.Count > 0)
            {
                // The last history entry becomes current, and the song that was current becomes
                // the next one.
                actual.Insert(0, history[history.Count - 1]);
                history.RemoveAt(history.Count - 1);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <seealso cref="ISongQueue.Forward" />
        public bool Forward()
        {
            // With repeat on, Forward always succeeds. For example, actual [c] with enqueued
            // [a,b,c] moves c to history and refills actual to [a,b,c].
            if (repeat)
            {
                if (actual.Count > 0)
                {
                    history.Add(actual[0]);
                    actual.RemoveAt(0);
                }

                if (actual.Count == 0)
                {
                    actual.AddRange(enqueued);
                }

                return true;
            }
            else
            {
                // Without repeat the last song stays current and nothing moves.
                if (actual.Count > 1)
                {
                    history.Add(actual[0]);
                    actual.RemoveAt(0);
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        #endregion
    }
}
