/*
 * Drives library jobs through LoadingListener, each test in its own TestFiles folder with a
 * Profile folder and a Music folder. A test builds tagged MP3s and PNG covers, then starts a
 * BackendService and a LoadingListener on the profile. Starting again on the same profile with a
 * new BackendService and LoadingListener stands in for a restart. The library is written to
 * library.db in the profile in the background, so tests poll that file with SavedCollection and
 * WaitUntil before they shut down or restart. Tests cover import with covers, restart with saved
 * volume and covers, an unset music folder, playlist saves, and files changed, added or deleted
 * between two starts.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using Altatia.Backend;
using Altatia.Backend.IO;
using Altatia.Frontend;
using Altatia.Model;
using Altatia.Tests.Backend;
using Xunit;

namespace Altatia.Tests.Frontend
{
    /// <summary>
    /// Import, restart and the check for changes at start, through <see cref="LoadingListener"/> as Application joins it:
    /// a profile folder, a <see cref="BackendService"/> and a safeInvoke that runs the action at once.
    /// </summary>
    [Collection("Language")]
    public class LibraryJobsTest : IDisposable
    {
        private readonly TestFiles files = new TestFiles();
        private readonly string profile;
        private readonly string music;

        /// <summary>
        /// Only the profile folder is made here. Music and its subfolders appear when Mp3 writes
        /// into them, and PlaylistChangesAreSavedAfterAnImport never creates Music.
        /// </summary>
        public LibraryJobsTest()
        {
            profile = Path.Combine(files.Root, "Profile");
            music = Path.Combine(files.Root, "Music");
            Directory.CreateDirectory(profile);
        }

        public void Dispose()
        {
            files.Dispose();
        }

        /// <summary>
        /// Writes a single-coloured PNG of the given size into the music folder. The folder must
        /// exist already, or WriteAllBytes throws DirectoryNotFoundException, so tests call it
        /// after Mp3 has made that album's folder.
        /// </summary>
        private string Cover(string file, int width, int height)
        {
            string path = Path.Combine(music, file);
            File.WriteAllBytes(path, TestFiles.Png(width, height, Color.Red));
            return path;
        }

        /// <summary>The collection in the library file as it is now.</summary>
        private MusicCollection SavedCollection(BackendService backend)
        {
            // Reads library.db afresh on each call. Callers use ?. because the collection can be
            // null; it is null once the music folder is unset.
            return Storage.Load(backend.FileSystem, new[] { Path.Combine(profile, "library.db") }).MusicCollection;
        }

        /// <summary>
        /// Polls every 20 ms and throws once TIMEOUT has passed, which is at most about 1000 checks
        /// in 20 s.
        /// </summary>
        private static void WaitUntil(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed > TestFiles.TIMEOUT)
                    throw new TimeoutException();
                Thread.Sleep(20);
            }
        }

        [Fact]
        public void ImportedFolderFillsTheCollectionWithItsCovers()
        {
            files.Mp3("Music/A/1.mp3", "One", "X", "Rock", "Album A", 1, 1);
            files.Mp3("Music/A/2.mp3", "Two", "X", "Rock", "Album A", 1, 2);
            files.Mp3("Music/B/1.mp3", "Three", "Y", "Jazz", "Album B", 1, 1);
            string cover = Cover("A/front.png", 40, 30);
            var backend = new BackendService(files);
            var listener = new LoadingListener(profile, backend, action => action());

            // The returned collection is the one the listener keeps, and the songs loaded next
            // from the folder are asserted to land in it.
            MusicCollection collection = listener.ReplaceMusicCollection(music);
            backend.FileSystem.LoadMusicCollection(music);
            backend.Shutdown();

            Assert.Same(collection, listener.MusicCollection);
            // Album order is not asserted, so the names are sorted.
            Assert.Equal(new[] { "Album A", "Album B" }, collection.Albums.Select(album => album.Name).OrderBy(name => name));
            Assert.Equal(new[] { "One", "Two" }, collection.FindAlbum("Album A").Songs.Select(song => song.Title));
            Assert.Equal(cover, collection.FindAlbum("Album A").CoverData.Path);
            // Album B's folder has no image, so its CoverData stays null.
            Assert.Null(collection.FindAlbum("Album B").CoverData);
            Assert.Empty(files.Reported);
        }

        [Fact]
        public void LibrarySavedByOneStartComesBackInTheNext()
        {
            files.Mp3("Music/A/1.mp3", "One", "X", "Rock", "Album A", 1, 1);
            Cover("A/front.png", 40, 30);
            var backend = new BackendService(files);
            var first = new LoadingListener(profile, backend, action => action());
            first.ReplaceMusicCollection(music);
            backend.FileSystem.LoadMusicCollection(music);
            // Checked after the restart both in the settings and in the new backend's play queue.
            first.Settings.Volume = 0.2f;

            // Waits until the saved file has the cover, so the restart reads a library with the
            // cover in it.
            WaitUntil(() => SavedCollection(backend)?.FindAlbum("Album A")?.CoverData != null);
            backend.Shutdown();
            var again = new BackendService(files);
            var next = new LoadingListener(profile, again, action => action());
            // Shut down right away: what next holds was read during its construction.
            again.Shutdown();

            Assert.Equal(0.2f, next.Settings.Volume);
            Assert.Equal(0.2f, again.PlayQueue.Volume);
            Assert.Equal(music, next.MusicCollection.Path);
            Album album = next.MusicCollection.FindAlbum("Album A");
            Assert.Equal("One", album.Songs.Single().Title);
            // The cover comes back at its original 40 × 30.
            Assert.Equal(new Size(40, 30), album.Cover.Size);
        }

        [Fact]
        public void UnsetMusicFolderStaysUnsetAtTheNextStart()
        {
            files.Mp3("Music/A/1.mp3", "One", "X", "Rock", "Album A", 1, 1);
            var backend = new BackendService(files);
            var first = new LoadingListener(profile, backend, action => action());
            first.ReplaceMusicCollection(music);
            backend.FileSystem.LoadMusicCollection(music);
            WaitUntil(() => SavedCollection(backend)?.FindAlbum("Album A") != null);

            // Passing null unsets the music folder. The saved file then holds no collection, which
            // the wait below checks.
            first.ReplaceMusicCollection(null);
            WaitUntil(() => SavedCollection(backend) == null);
            backend.Shutdown();
            var again = new BackendService(files);
            var next = new LoadingListener(profile, again, action => action());
            again.Shutdown();

            Assert.Null(next.MusicCollection);
        }

        [Fact]
        public void PlaylistChangesAreSavedAfterAnImport()
        {
            string library = Path.Combine(profile, "library.db");
            var backend = new BackendService(files);
            var listener = new LoadingListener(profile, backend, action => action());

            // The music folder does not exist. The playlist is added to the returned collection,
            // and the file is written in the background.
            listener.ReplaceMusicCollection(music).AddPlaylist("Mix", new Song[0]);

            WaitUntil(() => File.Exists(library));
            backend.Shutdown();
            Assert.Equal(new[] { "Mix" }, SavedCollection(backend).Playlists.Select(playlist => playlist.Name));
        }

        [Fact]
        public void ChangesOnDiskAreTakenInAtStart()
        {
            string kept = files.Mp3("Music/A/1.mp3", "One", "X", "Rock", "Album A", 1, 1);
            string changed = files.Mp3("Music/A/2.mp3", "Two", "X", "Rock", "Album A", 1, 2);
            string gone = files.Mp3("Music/A/3.mp3", "Three", "X", "Rock", "Album A", 1, 3);
            string cover = Cover("A/front.png", 40, 30);
            var backend = new BackendService(files);
            var first = new LoadingListener(profile, backend, action => action());
            first.ReplaceMusicCollection(music);
            backend.FileSystem.LoadMusicCollection(music);
            WaitUntil(() => SavedCollection(backend)?.FindAlbum("Album A")?.CoverData != null);
            backend.Shutdown();

            // Retags the file and moves its write time a minute ahead, so the time on disk differs
            // from the one saved in the library.
            TestFiles.Tag(changed, "Two again", "X", "Rock", "Album A", 1, 2);
            File.SetLastWriteTimeUtc(changed, DateTime.UtcNow.AddMinutes(1));
            // A song deleted, a new album with its own cover, and Album A's cover rewritten at 60
            // × 50 with a later write time.
            File.Delete(gone);
            string added = files.Mp3("Music/B/1.mp3", "Four", "Y", "Jazz", "Album B", 1, 1);
            string addedCover = Cover("B/front.png", 20, 20);
            Cover("A/front.png", 60, 50);
            File.SetLastWriteTimeUtc(cover, DateTime.UtcNow.AddMinutes(1));
            var again = new BackendService(files);
            var windowThread = new object();
            // safeInvoke holds the lock, so updates from the backend run only once
            // CheckForModifications has returned.
            var next = new LoadingListener(profile, again, action => { lock (windowThread) action(); });
            lock (windowThread) // as on the window's thread, the backend's updates wait until the check has asked for all
                next.CheckForModifications();
            again.Shutdown();

            MusicCollection collection = next.MusicCollection;
            // The deleted song is gone and the added one is present; both sides are sorted, since
            // the order is not asserted.
            Assert.Equal(new[] { added, kept, changed }.OrderBy(path => path), collection.Songs.Select(song => song.Path).OrderBy(path => path));
            Assert.Equal("Two again", collection.FindSong(changed).Title);
            // 60 × 50 shows that the rewritten image was read, not the old 40 × 30.
            Assert.Equal(new Size(60, 50), collection.FindAlbum("Album A").Cover.Size);
            Assert.Equal(addedCover, collection.FindAlbum("Album B").CoverData.Path);
            Assert.Empty(files.Reported);
        }
    }
}
