/*
 * Drives PlayQueueExecutor on real silent WAV files in a temporary folder and checks the events it
 * raises. Each handler appends a line to log under its lock and pulses waiters. Await then blocks
 * until the given lines appear in order after the last one it found, so an entry already matched
 * is never matched again. Positions are also kept in their own list for AwaitPosition. Exceptions
 * come back through IExceptionHandler and make Dispose fail.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Altatia.Backend;
using Altatia.Backend.Executors;
using Xunit;

namespace Altatia.Tests.Playback
{
    // The BASS library (and its stand-in) is one per process: its tests run one after another.
    [CollectionDefinition("Playback", DisableParallelization = true)]
    public class PlaybackCollection
    {
    }

    /// <summary>
    /// Joins the Playback collection declared above, so no two of these tests use the player at
    /// once.
    /// </summary>
    [Collection("Playback")]
    public class PlayQueueExecutorTest : IDisposable, IExceptionHandler
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "altatia-playback-" + Guid.NewGuid().ToString("N"));
        private readonly List<Exception> exceptions = new List<Exception>();
        private readonly List<string> log = new List<string>();
        private readonly List<TimeSpan> positions = new List<TimeSpan>();
        private readonly PlayQueueExecutor executor;
        /// <summary>
        /// Index in log just past the last entry Await matched; later searches start here.
        /// </summary>
        private int seen;

        public PlayQueueExecutorTest()
        {
            Directory.CreateDirectory(folder);
            executor = new PlayQueueExecutor(this);
            // Previous, current and next are logged as file names with - for none, so song - a b
            // means a is playing first.
            executor.SongChanged += (previous, current, next) => Add("song " + Name(previous) + " " + Name(current) + " " + Name(next));
            executor.Paused += paused => Add("paused " + paused);
            executor.EnqueuedChanged += files => Add("enqueued " + string.Join(" ", files.Select(Name)));
            executor.FailedSongs += files => Add("failed " + string.Join(" ", files.Select(Name)));
            executor.PositionChanged += position =>
            {
                lock (log)
                {
                    positions.Add(position);
                    log.Add("position " + position);
                    Monitor.PulseAll(log);
                }
            };
        }

        void IExceptionHandler.Report(Exception exception)
        {
            lock (exceptions)
                exceptions.Add(exception);
        }

        public void Dispose()
        {
            // The executor is shut down before its files are deleted and before the reported
            // exceptions are checked.
            executor.Shutdown();
            Directory.Delete(folder, true);
            Assert.Empty(exceptions);
        }

        [Fact]
        public void PlayingAListPlaysItsFirstFile()
        {
            executor.Play(Songs("a", "b", "c"));

            // With no start index, playback begins at the first file with nothing before it, then
            // the queue is enqueued and unpaused.
            Await("song - a b", "enqueued a b c", "paused False");
            AwaitPosition(p => p > TimeSpan.Zero);
        }

        [Fact]
        public void PlayingFromAStartPlaysThatFile()
        {
            executor.Play(Songs("a", "b", "c"), 1);

            Await("song a b c", "enqueued a b c");
        }

        [Fact]
        public void HeaderButtonsPauseContinueSeekAndMove()
        {
            executor.Play(Songs("a", "b", "c"));
            Await("song - a b");
            executor.Pause();
            Await("paused True");
            // A seek while paused is reported as exactly 0.5 s; after Continue the position must
            // grow past it.
            executor.Seek(TimeSpan.FromSeconds(0.5));
            AwaitPosition(p => p == TimeSpan.FromSeconds(0.5));
            executor.Continue();
            Await("paused False");
            AwaitPosition(p => p > TimeSpan.FromSeconds(0.5));

            executor.Forwards();
            Await("song a b c");
            executor.Forwards();
            Await("song b c -");
            // Forwards at the last song logs song b c - once more, staying on c, and Backwards
            // then returns to b.
            executor.Forwards();
            executor.Backwards();
            Await("song b c -", "song a b c");
        }

        [Fact]
        public void WhenASongEndsTheNextStartsAndTheEndStops()
        {
            executor.Play(new List<string> { Song("a", 0.3), Song("b", 0.3) });

            // The 0.3 second files end on their own: each end advances, after the last nothing is
            // current, and the enqueued list is empty.
            Await("song - a b", "song a b -", "song - - -", "enqueued ");
        }

        [Fact]
        public void ShuffleKeepsEveryFileOnceAndRepeatStartsOver()
        {
            executor.Shuffle = true;
            executor.Play(Songs("a", "b", "c", "d", "e", "f"));
            Await("paused False");
            // The latest enqueued list must hold each of the six files once; sorting removes the
            // random order.
            lock (log)
                Assert.Equal("a b c d e f", string.Join(" ", log.Last(entry => entry.StartsWith("enqueued ")).Split(' ').Skip(1).OrderBy(f => f)));

            executor.Shuffle = false;
            executor.Repeat = true;
            // With repeat on, the first song follows the last, so the song after b is a and the
            // one after that is b again.
            executor.Play(Songs("a", "b"));
            Await("song - a b");
            executor.Forwards();
            Await("song a b a");
            executor.Forwards();
            Await("song b a b");
        }

        [Fact]
        public void MissingFileIsSkippedAndReported()
        {
            var files = Songs("a", "c");
            // b.wav is never written, so starting at it moves on to c, which is announced before b
            // is reported as failed.
            files.Insert(1, Path.Combine(folder, "b.wav"));
            executor.Play(files, 1);

            Await("song b c -", "failed b");
        }

        [Fact]
        public void UpdateReordersWithoutRestartingTheCurrentSong()
        {
            var files = Songs("a", "b", "c");
            executor.Play(files);
            Await("song - a b");
            executor.Pause();
            executor.Seek(TimeSpan.FromSeconds(0.5));
            AwaitPosition(p => p == TimeSpan.FromSeconds(0.5));

            int before;
            lock (log)
                before = positions.Count;

            // Update changes only the order: c comes before a and b after it, and a keeps playing
            // from 0.5 s with no earlier position reported.
            executor.Update(new List<string> { files[2], files[0], files[1] });
            Await("song c a b", "enqueued c a b");
            executor.Continue();
            Await("paused False");
            AwaitPosition(p => p > TimeSpan.FromSeconds(0.5));
            lock (log)
                Assert.DoesNotContain(positions.Skip(before), p => p < TimeSpan.FromSeconds(0.5));
        }

        [Fact]
        public void RestoreBringsTheQueueBackPausedAtItsPosition()
        {
            var files = Songs("a", "b", "c");
            executor.Pause();
            executor.Restore(files, files[1], TimeSpan.FromSeconds(0.5));

            // The header and the thumbnail learn the state and the position after the song they belong to.
            Await("paused True", "song a b c", "enqueued a b c", "paused True", "position " + TimeSpan.FromSeconds(0.5));
            // Waits so that any later position report would show up and replace the restored 0.5 s
            // before it is checked.
            Thread.Sleep(200);
            lock (log)
                Assert.Equal(TimeSpan.FromSeconds(0.5), positions.Last());
            executor.Continue();
            AwaitPosition(p => p > TimeSpan.FromSeconds(0.5));
        }

        // Waits for the entries in this order, each after the one awaited before.
        private void Await(params string[] entries)
        {
            foreach (string entry in entries)
            {
                lock (log)
                {
                    // Monitor.Wait releases the lock until Add or the position handler pulses;
                    // after 5 seconds it fails and prints the whole log.
                    while (log.IndexOf(entry, seen) < 0)
                        Assert.True(Monitor.Wait(log, 5000), "Not seen: " + entry + " in " + string.Join(" | ", log));
                    // Moving past the match means the next entry, even an equal one, must appear
                    // later.
                    seen = log.IndexOf(entry, seen) + 1;
                }
            }
        }

        private void AwaitPosition(Func<TimeSpan, bool> condition)
        {
            lock (log)
            {
                while (!positions.Any(condition))
                    Assert.True(Monitor.Wait(log, 5000), "Position not reached: " + string.Join(" ", positions));
            }
        }

        private void Add(string entry)
        {
            lock (log)
            {
                log.Add(entry);
                Monitor.PulseAll(log);
            }
        }

        private static string Name(string file)
        {
            return file == null ? "-" : Path.GetFileNameWithoutExtension(file);
        }

        private List<string> Songs(params string[] names)
        {
            return names.Select(name => Song(name, 2)).ToList();
        }

        // Writes a WAV file of silence (8 kHz, 8 bit, mono).
        private string Song(string name, double seconds)
        {
            string path = Path.Combine(folder, name + ".wav");
            // 8000 one-byte samples per second, so a two-second file holds 16000 data bytes.
            int samples = (int) (seconds * 8000);
            using (var writer = new BinaryWriter(File.Create(path)))
            {
                writer.Write("RIFF".ToCharArray());
                // RIFF size counts 4 bytes of WAVE, 24 of the fmt chunk and 8 of the data header,
                // plus the samples.
                writer.Write(36 + samples);
                writer.Write("WAVEfmt ".ToCharArray());
                // fmt chunk of 16 bytes: PCM format 1, one channel, 8000 Hz, 8000 bytes per
                // second, block align 1, 8 bits per sample.
                writer.Write(16);
                writer.Write((short) 1);
                writer.Write((short) 1);
                writer.Write(8000);
                writer.Write(8000);
                writer.Write((short) 1);
                writer.Write((short) 8);
                writer.Write("data".ToCharArray());
                writer.Write(samples);
                // 0x80 is the midpoint of unsigned 8-bit samples.
                writer.Write(Enumerable.Repeat((byte) 0x80, samples).ToArray());
            }
            return path;
        }
    }
}
