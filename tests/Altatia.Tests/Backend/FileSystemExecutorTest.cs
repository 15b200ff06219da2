/*
 * Checks how FileSystemExecutor loads, refreshes and saves songs, recording every event it raises
 * in lists and counters that the tests read afterwards. Loading runs off the test thread: Finish
 * waits for FinishedLoading and resets the event so that a later load can be waited on in turn.
 * The executor only reports SongData, so a test that needs albums applies the updates to a
 * collection itself. Writes are checked after Shutdown, which the tests rely on to complete queued
 * saves.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Altatia.Backend.Executors;
using Altatia.Model;
using Xunit;

namespace Altatia.Tests.Backend
{
    public class FileSystemExecutorTest : IDisposable
    {
        private readonly TestFiles files = new TestFiles();
        private readonly FileSystemExecutor executor;
        private readonly List<SongData> updates = new List<SongData>();
        private readonly List<string> deleted = new List<string>();
        private readonly List<double> progress = new List<double>();
        private int started;
        private ManualResetEventSlim finished = new ManualResetEventSlim();

        public FileSystemExecutorTest()
        {
            executor = new FileSystemExecutor(files);
            executor.StartedLoading += () => started++;
            executor.Proceeded += value => progress.Add(value);
            executor.SongUpdates += data => updates.AddRange(data);
            executor.DeletedSongs += paths => deleted.AddRange(paths);
            executor.FinishedLoading += () => finished.Set();
        }

        public void Dispose()
        {
            executor.Shutdown();
            files.Dispose();
        }

        private void Finish()
        {
            TestFiles.Wait(finished);
            finished.Reset();
        }

        private string[] Paths(IEnumerable<SongData> data)
        {
            return data.Select(song => song.Path).OrderBy(path => path).ToArray();
        }

        [Fact]
        public void LoadingFillsCollectionWithAlbumsArtistsGenresAndProgress()
        {
            files.Mp3("A/1.mp3", "Song One", "Artist X", "Rock", "Album A", 1, 1);
            files.Mp3("A/2.mp3", "Song Two", "Artist X", "Rock", "Album A", 1, 2);
            files.Mp3("B/1.mp3", "Song Three", "Artist Y", "Jazz", "Album B", 1, 1);
            // Rooted at the same folder; it receives the reported data only after the load, since
            // the executor is never given it.
            var collection = new Library().ReplaceMusicCollection(files.Root);

            executor.LoadMusicCollection(files.Root);
            Finish();
            collection.Update(updates);

            Assert.Equal(1, started);
            Assert.False(executor.IsLoading);
            // one step for each folder
            Assert.Equal(2, progress.Count);
            // With two folders, the first step falls near one half and the last is exactly 1.
            Assert.InRange(progress[0], 0.3, 0.7);
            Assert.Equal(1.0, progress[1]);
            Assert.Equal(new[] { "Album A", "Album B" }, collection.Albums.Select(album => album.Name).OrderBy(name => name));
            Album a = collection.FindAlbum("Album A");
            Assert.Equal(new[] { "Song One", "Song Two" }, a.Songs.Select(song => song.Title));
            Assert.Equal(new[] { "Artist X" }, a.Artists);
            Assert.Equal(new[] { "Jazz" }, collection.FindAlbum("Album B").Genres);
            Assert.Equal(2, collection.SearchSongs("Artist X").Count);
            // Durations come from the MP3 data, as Mp3 takes no duration.
            Assert.True(a.Songs[0].Duration > TimeSpan.Zero);
            // No error was reported to files during the load.
            Assert.Empty(files.Reported);
        }

        [Fact]
        public void RefreshReportsAddedChangedAndDeletedFilesOnly()
        {
            string kept = files.Mp3("A/1.mp3", "Kept", "X", "Rock", "A", 1, 1);
            string changed = files.Mp3("A/2.mp3", "Old title", "X", "Rock", "A", 1, 2);
            string gone = files.Mp3("A/3.mp3", "Gone", "X", "Rock", "A", 1, 3);
            executor.LoadMusicCollection(files.Root);
            Finish();
            // A copy of the first load's results serves as the known songs for the refresh.
            var existing = new List<SongData>(updates);
            updates.Clear();

            string added = files.Mp3("B/1.mp3", "New", "Y", "Jazz", "B", 1, 1);
            TestFiles.Tag(changed, "New title", "X", "Rock", "A", 1, 2);
            // Retagging could leave the write time unchanged within one clock tick; moving it a
            // minute forward makes the change show.
            File.SetLastWriteTimeUtc(changed, DateTime.UtcNow.AddMinutes(1));
            File.Delete(gone);
            executor.RefreshMusicCollection(files.Root, existing);
            Finish();

            // kept is absent, as unchanged files are not reported again, and gone arrives only
            // through DeletedSongs.
            Assert.Equal(new[] { changed, added }.OrderBy(path => path), Paths(updates));
            Assert.Equal("New title", updates.Single(song => song.Path == changed).Title);
            Assert.Equal(new[] { gone }, deleted);
            // started counts both the load and the refresh.
            Assert.Equal(2, started);
        }

        [Fact]
        public void SavingWritesChangedTagsIntoTheFile()
        {
            string path = files.Mp3("1.mp3", "Title", "X", "Rock", "A", 1, 1);
            // Every tag differs from the file's, and two artists check that lists are written in
            // full.
            var song = new SongData(path, null, DateTime.UtcNow, TimeSpan.Zero, null, null, "Other",
                new[] { "Y", "Z" }, new[] { "Jazz" }, "B", 2, 5);

            executor.Save(new[] { song });
            // Shutdown comes before the file is read back, so that the save has been written.
            executor.Shutdown();

            using (TagLib.File file = TagLib.File.Create(path))
            {
                Assert.Equal("Other", file.Tag.Title);
                Assert.Equal(new[] { "Y", "Z" }, file.Tag.Performers);
                Assert.Equal(new[] { "Jazz" }, file.Tag.Genres);
                Assert.Equal("B", file.Tag.Album);
                Assert.Equal(2u, file.Tag.Disc);
                Assert.Equal(5u, file.Tag.Track);
            }
        }

        [Fact]
        public void SongThatFailedToBeWrittenIsWrittenAgainAtShutdown()
        {
            string path = files.Mp3("1.mp3", "Title", "X", "Rock", "A", 1, 1);
            string away = path + ".away";
            // With the file moved away, the save cannot be written.
            File.Move(path, away);
            var song = new SongData(path, null, DateTime.UtcNow, TimeSpan.Zero, null, null, "Later",
                new[] { "X" }, new[] { "Rock" }, "A", 1, 1);

            executor.Save(new[] { song });
            // runs on the worker after the writer failed: the file comes back before the shutdown retries
            executor.FinishedLoading += () => File.Move(away, path);
            // The folder does not exist, so this load only serves to raise FinishedLoading once
            // the worker has got past the failed save.
            executor.LoadMusicCollection(Path.Combine(files.Root, "empty"));
            Finish();
            executor.Shutdown();

            using (TagLib.File file = TagLib.File.Create(path))
                Assert.Equal("Later", file.Tag.Title);
        }

        [Fact]
        public void UnreadableFileIsSkipped()
        {
            string good = files.Mp3("good.mp3", "Good", "X", "Rock", "A", 1, 1);
            // Arbitrary bytes under an .mp3 name: the load skips the file without reporting it.
            File.WriteAllBytes(Path.Combine(files.Root, "broken.mp3"), new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 });

            executor.LoadMusicCollection(files.Root);
            Finish();

            Assert.Equal(new[] { good }, Paths(updates));
            Assert.Empty(files.Reported);
        }

        [Fact]
        public void LoadingMissingFolderFinishesWithoutSongs()
        {
            executor.LoadMusicCollection(Path.Combine(files.Root, "missing"));
            Finish();

            Assert.Equal(1, started);
            Assert.Empty(updates);
            Assert.False(executor.IsLoading);
        }

        [Fact]
        public void CanceledLoadingFinishesWithoutSongsAndDropsQueuedLoading()
        {
            files.Mp3("1.mp3", "Title", "X", "Rock", "A", 1, 1);
            var queued = new ManualResetEventSlim();
            // Added after the counter, so started is already 1 when this handler holds the first
            // load until the second call is queued, then aborts it.
            executor.StartedLoading += () => { queued.Wait(); executor.Abort(); };

            executor.LoadMusicCollection(files.Root);
            executor.LoadMusicCollection(files.Root);
            queued.Set();
            Finish();
            executor.Shutdown();

            Assert.Equal(1, started);
            Assert.Empty(updates);
            // The aborted load reports no songs and no progress, and the queued second load never
            // starts, as started stays 1.
            Assert.Empty(progress);
        }
    }
}
