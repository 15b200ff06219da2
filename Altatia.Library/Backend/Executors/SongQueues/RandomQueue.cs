using System;
using System.Collections.Generic;

namespace Altatia.Backend.Executors.SongQueues
{
    /// <summary>
    ///     Implementation of <see cref="ISongQueue" />. Shuffle songs. Uses simple <code>List</code>.
    /// </summary>
    internal sealed class RandomQueue : ISongQueue
    {
        /// <summary>
        ///     Random instance.
        /// </summary>
        private static readonly Random random = new Random();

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
        ///     Index of current song.
        /// </summary>
        private int current;

        /// <summary>
        ///     Index of next song.
        /// </summary>
        private int next;

        /// <summary>
        ///     Whether queue will only grow up to the new song added or not with <code>WithFiles</code>.
        /// </summary>
        private bool weak;

        /// <summary>
        ///     Whether to repeat on end.
        /// </summary>
        private bool repeat;

        /// <summary>
        ///     Creates new instance of <see cref="RandomQueue" />.
        /// </summary>
        /// <param name="history">Song history.</param>
        /// <param name="actual">Current queue.</param>
        /// <param name="enqueued">Enqueued list.</param>
        /// <param name="weak">Weak state. Grow up to the song on new song added.</param>
        /// <param name="repeat">Whether to repeat queue on end or not.</param>
        /// <param name="fixFirst">Whether to start with first file or not.</param>
        internal RandomQueue(IList<string> history, IList<string> actual, IList<string> enqueued, bool weak, bool repeat, bool fixFirst)
        {
            this.history = new List<string>(history);
            this.actual = new List<string>(actual);
            this.enqueued = new List<string>(enqueued);
            // fixFirst keeps index 0 current, which is where an ordered queue keeps its current
            // song.
            this.current = fixFirst ? 0 : random.Next(actual.Count);
            // next indexes the Count-1 songs other than current. When at most one song remains, it
            // indexes enqueued instead, the list Forward refills from. random.Next(0) yields 0.
            this.next = random.Next(actual.Count > 1 ? actual.Count - 1 : enqueued.Count);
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
            get { return actual.Count > 0 ? actual[current] : null; }
        }

        /// <seealso cref="ISongQueue.Next" />
        public string Next
        {
            get
            {
                if (actual.Count > 1)
                {
                    // next skips over current. For example, with actual [a,b,c] and current 1,
                    // next 0 gives a and next 1 gives c.
                    return actual[next < current ? next : next + 1];
                }
                else
                {
                    // This indexes enqueued because Forward will refill actual from it, so the
                    // same index is still valid after the refill.
                    return repeat ? enqueued[next] : null;
                }
            }
        }

        /// <seealso cref="ISongQueue.AsEmpty" />
        public ISongQueue AsEmpty()
        {
            return new EmptyQueue(true, repeat);
        }

        /// <seealso cref="ISongQueue.WithFiles" />
        public ISongQueue WithFiles(IList<string> files, bool weak, bool append)
        {
            if (files.Count == 0)
            {
                // Emptying a shuffled queue keeps shuffle on.
                return append ? this : (ISongQueue) new EmptyQueue(true, repeat);
            }

            if (append)
            {
                if (this.weak)
                {
                    if (actual.Count > 0)
                    {
                        // Songs before current are dropped from actual only, so current moves to
                        // index 0. Each upcoming song is then removed from enqueued by value,
                        // which removes its first occurrence, before actual is cut down to the
                        // current song.
                        actual.RemoveRange(0, current);
                        current = 0;
                        foreach (string song in actual.GetRange(1, actual.Count - 1))
                        {
                            enqueued.Remove(song);
                        }
                        actual.RemoveRange(1, actual.Count - 1);
                    }
                    else
                    {
                        enqueued.Clear();
                    }
                    this.weak = weak;
                }

                enqueued.AddRange(files);
                actual.AddRange(files);
                // next is drawn again because the size of actual has changed.
                next = random.Next(actual.Count > 1 ? actual.Count - 1 : enqueued.Count);
                return this;
            }

            // When weak, the new queue starts at the first file.
            return new RandomQueue(new List<string>(), files, files, weak, repeat, weak);
        }

        /// <seealso cref="ISongQueue.WithShuffle" />
        public ISongQueue WithShuffle(bool shuffle)
        {
            if (shuffle)
            {
                return this;
            }

            // The current song is moved to the front because OrderedQueue treats index 0 as
            // current. The remaining songs keep their order.
            var ordered = new List<string>(actual);
            if (actual.Count > 0)
            {
                ordered.RemoveAt(current);
                ordered.Insert(0, actual[current]);
            }

            return new OrderedQueue(history, ordered, enqueued, weak, repeat);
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
                actual.Insert(0, history[history.Count - 1]);
                history.RemoveAt(history.Count - 1);
                // The restored song is inserted at 0, which shifts the old current to current+1.
                // Setting next = current therefore makes the old current the next song. For
                // example, with actual [a,b,c] and current 1, Back gives [h,a,b,c] with current 0
                // and next 1, so the next song is b.
                next = current;
                current = 0;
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
            if (repeat)
            {
                if (actual.Count > 0)
                {
                    history.Add(actual[current]);
                    // Removing current shifts the later songs down by one. next already excludes
                    // current, so it becomes a direct index into the shortened list.
                    actual.RemoveAt(current);
                }

                if (actual.Count == 0)
                {
                    // After a refill, next was drawn from enqueued's count, so it is a valid index
                    // into the refilled list.
                    actual.AddRange(enqueued);
                }

                current = next;
                next = random.Next(actual.Count > 1 ? actual.Count - 1 : enqueued.Count);
                return true;
            }
            else
            {
                if (actual.Count > 1)
                {
                    history.Add(actual[current]);
                    actual.RemoveAt(current);
                    current = next;
                    next = random.Next(actual.Count > 1 ? actual.Count - 1 : enqueued.Count);
                    return true;
                }
                else
                {
                    // Without repeat the last song stays current and nothing moves.
                    return false;
                }
            }
        }

        #endregion
    }
}
