using System;
using System.Drawing;
using System.IO;
using System.Linq;
using Altatia.Backend.Executors;
using Altatia.Backend.IO;
using Altatia.Model;
using Xunit;

namespace Altatia.Tests.Backend
{
    public class StorageTest : IDisposable
    {
        private readonly TestFiles files = new TestFiles();
        private readonly FileSystemExecutor executor;
        private readonly string[] paths;

        public StorageTest()
        {
            executor = new FileSystemExecutor(files);
            paths = new[] { Path.Combine(files.Root, "library.db"), Path.Combine(files.Root, "library.db.backup") };
        }

        public void Dispose()
        {
            executor.Shutdown();
            files.Dispose();
        }

        private static SongData Song(string path, string title, string album)
        {
            return new SongData(path, 1234, new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc), TimeSpan.FromSeconds(61),
                "MPEG Version 1 Audio, Layer 3", 128, title, new[] { "X", "Y" }, new[] { "Rock" }, album, 1, 2);
        }

        private static Library Sample()
        {
            var library = new Library();
            library.Settings.Volume = 0.25f;
            library.Settings.Locale = "de";
            library.Settings.Resume = ResumeMode.Always;
            library.Settings.AutoUpdating = false;
            library.Settings.Update = new UpdateFile("2.0", 42, "/tmp/setup.exe");
            var collection = library.ReplaceMusicCollection("/music");
            collection.Update(new[] { Song("/music/a/1.mp3", "One", "A"), Song("/music/a/2.mp3", "Two", "A"),
                Song("/music/b/1.mp3", "Three", "B"), new SongData("/music/c.mp3", null, DateTime.UtcNow,
                    TimeSpan.Zero, null, null, "Loose", new string[0], new string[0], null, null, null) });
            collection.FindAlbum("A").CoverData = new CoverData("/music/a/cover.png", DateTime.UtcNow, new Bitmap(7, 5), 96, 96);
            collection.FindAlbum("B").CoverData = new CoverData(null, DateTime.UtcNow, null, 96, 96);
            collection.AddPlaylist("Mix", new[] { collection.FindSong("/music/b/1.mp3"), collection.FindSong("/music/a/1.mp3") });
            library.Playback = new Altatia.Model.Playback(new[] { "/music/a/2.mp3", "/music/b/1.mp3" }, "/music/b/1.mp3", TimeSpan.FromSeconds(33), true);
            return library;
        }

        [Fact]
        public void SavedLibraryLoadsBackTheSame()
        {
            Library library = Sample();

            executor.WriteData(paths[0], paths[1], Storage.Save(library));
            executor.Shutdown();
            Library loaded = Storage.Load(executor, paths);

            Assert.Equal(0.25f, loaded.Settings.Volume);
            Assert.Equal("de", loaded.Settings.Locale);
            Assert.Equal(ResumeMode.Always, loaded.Settings.Resume);
            Assert.False(loaded.Settings.AutoUpdating);
            Assert.Equal("/tmp/setup.exe", loaded.Settings.Update.Path);
            Assert.Equal("/music", loaded.MusicCollection.Path);
            foreach (Song song in library.MusicCollection.Songs)
            {
                SongData expected = song.Data, actual = loaded.MusicCollection.FindSong(song.Path).Data;
                Assert.Equal(
                    new object[] { expected.Size, expected.Timestamp, expected.Duration, expected.Codec, expected.Bitrate, expected.Title, string.Join("|", expected.Artists), string.Join("|", expected.Genres), expected.Album, expected.Disc, expected.Track },
                    new object[] { actual.Size, actual.Timestamp, actual.Duration, actual.Codec, actual.Bitrate, actual.Title, string.Join("|", actual.Artists), string.Join("|", actual.Genres), actual.Album, actual.Disc, actual.Track });
            }
            Assert.Equal(4, loaded.MusicCollection.Songs.Count);
            CoverData cover = loaded.MusicCollection.FindAlbum("A").CoverData;
            Assert.Equal("/music/a/cover.png", cover.Path);
            Assert.Equal(library.MusicCollection.FindAlbum("A").CoverData.Timestamp, cover.Timestamp);
            Assert.Equal(new Size(7, 5), cover.Bitmap.Size);
            Assert.Null(loaded.MusicCollection.FindAlbum("B").CoverData.Path);
            Playlist playlist = loaded.MusicCollection.Playlists.Single();
            Assert.Equal("Mix", playlist.Name);
            Assert.Equal(new[] { "/music/b/1.mp3", "/music/a/1.mp3" }, playlist.Songs.Select(song => song.Path));
            Assert.Equal(new[] { "/music/a/2.mp3", "/music/b/1.mp3" }, loaded.Playback.Files);
            Assert.Equal("/music/b/1.mp3", loaded.Playback.CurrentFile);
            Assert.Equal(TimeSpan.FromSeconds(33), loaded.Playback.CurrentPosition);
            Assert.True(loaded.Playback.Store);
        }

        [Fact]
        public void DamagedLibraryIsRestoredFromBackup()
        {
            Library first = Sample();
            executor.WriteData(paths[0], paths[1], Storage.Save(first));
            first.Settings.Volume = 0.75f;
            executor.WriteData(paths[0], paths[1], Storage.Save(first));
            executor.Shutdown();
            byte[] backup = File.ReadAllBytes(paths[1]);
            byte[] damaged = File.ReadAllBytes(paths[0]).Take(100).ToArray();
            File.WriteAllBytes(paths[0], damaged);

            var restorer = new FileSystemExecutor(files);
            Library loaded = Storage.Load(restorer, paths);
            restorer.Shutdown();

            Assert.Equal(0.25f, loaded.Settings.Volume);
            Assert.Equal(backup, File.ReadAllBytes(paths[0]));
        }

        [Fact]
        public void UpdateReportedWithoutDownloadIsKept()
        {
            var library = new Library();
            // what UpdateExecutor reports when automatic updates are off: the version, no file
            library.Settings.Update = new UpdateFile("2.0", 42, null);

            executor.WriteData(paths[0], paths[1], Storage.Save(library));
            executor.Shutdown();

            Assert.Equal("2.0", Storage.Load(executor, paths).Settings.Update.Version);
        }

        [Fact]
        public void UnreadableLibraryAndBackupGiveNewLibrary()
        {
            File.WriteAllBytes(paths[0], new byte[] { 1, 2, 3 });

            Library loaded = Storage.Load(executor, paths);

            Assert.Null(loaded.MusicCollection);
            Assert.Equal(new Settings().Volume, loaded.Settings.Volume);
        }
    }
}
