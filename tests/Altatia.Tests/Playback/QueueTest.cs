/*
 * Exercises the queue types without playback. Pool keeps played items in Done and upcoming ones in
 * Enqueued, with optional shuffling. SongQueue adds repeat and starting at an index, and
 * EmptyQueue and RandomQueue are checked for what Current and Next report after moves and
 * additions. The Order value decides how Append or Set treats the current item and the given
 * order.
 */
using System.Collections.Generic;
using System.Linq;
using Altatia.Backend.Executors.Queue;
using Altatia.Backend.Executors.SongQueues;
using Xunit;

namespace Altatia.Tests.Playback
{
    public class QueueTest
    {
        private static readonly string[] Files = { "a", "b", "c", "d", "e", "f", "g", "h" };

        [Fact]
        public void PoolKeepsHistoryWhileMovingBothWays()
        {
            var pool = new Pool<string>();
            pool.Append(new[] { "a", "b", "c" }, Order.UNSPECIFIED);

            Assert.Equal(new string[] { null, "a", "b" }, new[] { pool.Predecessor, pool.Current, pool.Successor });
            Assert.True(pool.Next());
            Assert.True(pool.Next());
            // Next fails at the last item and leaves the position there.
            Assert.False(pool.Next());
            Assert.Equal(new[] { "b", "c", null }, new[] { pool.Predecessor, pool.Current, pool.Successor });
            // Done holds the items played so far including the current one; Previous removes the
            // last of them, while Enqueued keeps the whole list.
            Assert.Equal(new[] { "a", "b", "c" }, pool.Done);
            Assert.True(pool.Previous());
            Assert.Equal(new[] { "a", "b" }, pool.Done);
            Assert.Equal(new[] { "a", "b", "c" }, pool.Enqueued);
        }

        [Fact]
        public void PoolAppendsInShuffleAfterTheCurrentOrInOrderWhenKeepingAll()
        {
            var pool = new Pool<string> { Shuffle = true };
            // Shuffled with KEEP_CURRENT, the first file stays current; files appended later are
            // mixed into the rest, and Done still holds only the two played.
            pool.Append(Files, Order.KEEP_CURRENT);
            Assert.Equal("a", pool.Current);
            pool.Next();
            pool.Append(new[] { "x", "y", "z" }, Order.KEEP_CURRENT);

            Assert.Equal(new[] { "a", pool.Current }, pool.Done);
            Assert.Equal(Files.Concat(new[] { "x", "y", "z" }).OrderBy(f => f), pool.Enqueued.OrderBy(f => f));

            pool.Clear();
            // KEEP_ALL leaves the files in the given order although Shuffle is still on, and after
            // Clear there is no predecessor.
            pool.Append(Files, Order.KEEP_ALL);
            Assert.Equal(Files, pool.Enqueued);
            Assert.Null(pool.Predecessor);
        }

        [Fact]
        public void DuplicateHoldsEveryElementOnceAndTakesNoHistory()
        {
            var pool = new Pool<string> { Shuffle = true };
            pool.Append(Files, Order.UNSPECIFIED);
            pool.Next();
            // The duplicate has every element once but no history until ApplyHistoryOf, after
            // which the original's current item becomes its predecessor.
            Pool<string> duplicate = pool.Duplicate();

            Assert.Equal(Files, duplicate.Enqueued.OrderBy(f => f));
            Assert.Null(duplicate.Predecessor);
            duplicate.ApplyHistoryOf(pool);
            Assert.Equal(pool.Current, duplicate.Predecessor);
        }

        [Fact]
        public void EmptyQueueHasNoSongsAndDoesNotMove()
        {
            var queue = new SongQueue { Repeat = true };
            queue.Set(new List<string>(), Order.UNSPECIFIED);

            Assert.Null(queue.Current);
            Assert.Null(queue.Next);
            Assert.False(queue.Forward());
            Assert.False(queue.Backward());
            Assert.Empty(queue.Enqueued);
        }

        [Fact]
        public void RepeatStartsOverAtTheEndWithTheLastSongAsPrevious()
        {
            var queue = new SongQueue();
            queue.Set(new[] { "a", "b" }, Order.UNSPECIFIED);
            queue.Forward();
            // Without repeat the end has no next; turning repeat on afterwards makes a the next at
            // once.
            Assert.Null(queue.Next);
            Assert.False(queue.Forward());

            queue.Repeat = true;
            Assert.Equal("a", queue.Next);
            Assert.True(queue.Forward());
            // Wrapping around makes the last song the previous one, while Enqueued still lists
            // each song once.
            Assert.Equal(new[] { "b", "a", "b" }, new[] { queue.Previous, queue.Current, queue.Next });
            Assert.Equal(new[] { "a", "b" }, queue.Enqueued);
            Assert.True(queue.Backward());
            Assert.Equal("b", queue.Current);
        }

        [Fact]
        public void StartingAtASongInOrderCountsTheSongsBeforeAsPlayed()
        {
            var queue = new SongQueue();
            // Starting at index 1 in order marks a as played, so it becomes Previous.
            queue.Set(new[] { "a", "b", "c" }, 1, Order.KEEP_CURRENT);

            Assert.Equal(new[] { "a", "b", "c" }, new[] { queue.Previous, queue.Current, queue.Next });
        }

        [Fact]
        public void StartingAtASongInShuffleStartsWithItAndKeepsEverySongOnce()
        {
            var queue = new SongQueue { Shuffle = true };
            queue.Set(Files, 3, Order.KEEP_CURRENT);

            Assert.Equal("d", queue.Current);
            Assert.Null(queue.Previous);
            Assert.Equal(Files, queue.Enqueued.OrderBy(f => f));
        }

        [Fact]
        public void AddingToAStartedListDropsItsRestButKeepsItsPlayedSongsForRepeat()
        {
            var queue = new SongQueue { Repeat = true };
            queue.Set(new[] { "a", "b", "c", "d" }, 1, Order.KEEP_CURRENT);
            // Add drops the unplayed c and d after b; once the queue has wrapped under repeat, the
            // played a is back in Enqueued and later additions go to the end.
            queue.Add(new[] { "x" });

            Assert.Equal(new[] { "b", "x" }, queue.Enqueued);
            queue.Forward();
            queue.Forward();
            Assert.Equal(new[] { "a", "b", "x" }, queue.Enqueued);

            queue.Add(new[] { "y" });
            Assert.Equal(new[] { "a", "b", "x", "y" }, queue.Enqueued);
        }

        [Fact]
        public void ShuffledQueueNamesAsNextTheSongForwardPlaysAlsoAfterBack()
        {
            ISongQueue queue = new EmptyQueue(true, false).WithFiles(new[] { "a", "b" }, true, false);
            Assert.Equal(new[] { "a", "b" }, new[] { queue.Current, queue.Next });
            queue.Forward();
            // After Forward and Back, b is still named as next, and Forward really moves to it.
            queue.Back();

            Assert.Equal(new[] { "a", "b" }, new[] { queue.Current, queue.Next });
            Assert.True(queue.Forward());
            Assert.Equal("b", queue.Current);
        }

        [Fact]
        public void AddingToAWeakShuffledQueueKeepsTheCurrentSong()
        {
            RandomQueue queue;
            // Rebuilt until the current file is not the first, so keeping the current song cannot
            // be mistaken for a reset to the start.
            do queue = new RandomQueue(new string[0], Files, Files, true, false, false);
            while (queue.Current == Files[0]);
            string current = queue.Current;
            // Adding x keeps the random current song and puts x straight after it.
            queue.WithFiles(new[] { "x" }, false, true);

            Assert.Equal(new[] { current, "x" }, new[] { queue.Current, queue.Next });
        }
    }
}
