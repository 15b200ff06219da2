/*
 * Checks how FileSystemExecutor finds, refreshes and replaces album covers, using real MP3 and PNG
 * files under a fresh TestFiles root. Each test registers a song through Album so that the
 * collection holds the album, then passes the album to the executor. It calls Shutdown before
 * asserting, relying on it to finish the queued cover work, and reads the results from the
 * CoverUpdate reports kept in found.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Altatia.Backend.Executors;
using Altatia.Backend.Util;
using Altatia.Model;
using Xunit;

namespace Altatia.Tests.Backend
{
    public class CoverTest : IDisposable
    {
        private readonly TestFiles files = new TestFiles();
        private readonly FileSystemExecutor executor;
        private readonly MusicCollection collection;
        private readonly Dictionary<string, CoverData> found = new Dictionary<string, CoverData>();

        public CoverTest()
        {
            executor = new FileSystemExecutor(files);
            // Keyed by album name: a later report for an album overwrites an earlier one, and an
            // album with no report stays absent.
            executor.CoverUpdate += (album, cover) => found[album.Name] = cover;
            collection = new Library().ReplaceMusicCollection(files.Root);
        }

        /// <summary>
        /// Tests call Shutdown themselves as well, so a second call must be harmless.
        /// </summary>
        public void Dispose()
        {
            executor.Shutdown();
            files.Dispose();
        }

        /// <summary>
        /// The song's title and its album are both name, on disc 1 track 1; its file tags are not
        /// read here.
        /// </summary>
        private Album Album(string name, string song)
        {
            collection.Update(new[] { new SongData(song, null, DateTime.UtcNow, TimeSpan.Zero, null, null, name,
                new string[0], new string[0], name, 1, 1) });
            return collection.FindAlbum(name);
        }

        private string Image(string file, int width, int height, Color color)
        {
            string path = Path.Combine(files.Root, file);
            File.WriteAllBytes(path, TestFiles.Png(width, height, color));
            return path;
        }

        [Fact]
        public void CoversAreFoundInTheFolderAndInTheTags()
        {
            string inFolder = files.Mp3("A/1.mp3", "One", "X", "Rock", "A", 1, 1);
            string image = Image("A/front.png", 100, 80, Color.Red);
            string tagged = files.Mp3("B/1.mp3", "Two", "X", "Rock", "B", 1, 1, TestFiles.Png(60, 40, Color.Blue));

            // Candidates are the folder, then the song: B's folder has no image, so its cover
            // comes from the tag picture and its Path is the song file.
            executor.LoadCover(Album("A", inFolder), new[] { Path.GetDirectoryName(inFolder), inFolder }, 156);
            executor.LoadCover(Album("B", tagged), new[] { Path.GetDirectoryName(tagged), tagged }, 156);
            executor.Shutdown();

            Assert.Equal(image, found["A"].Path);
            Assert.Equal(new Size(100, 80), found["A"].Bitmap.Size);
            Assert.Equal(tagged, found["B"].Path);
            Assert.Equal(new Size(60, 40), found["B"].Bitmap.Size);
        }

        [Fact]
        public void RefreshFiresOnlyForChangedCovers()
        {
            string unchangedSong = files.Mp3("A/1.mp3", "One", "X", "Rock", "A", 1, 1);
            string changedSong = files.Mp3("B/1.mp3", "Two", "X", "Rock", "B", 1, 1);
            CoverData unchanged = CoverFactory.Load(Image("A/cover.png", 20, 20, Color.Red));
            string path = Image("B/cover.png", 20, 20, Color.Red);
            CoverData changed = CoverFactory.Load(path);

            Image("B/cover.png", 30, 10, Color.Green);
            // The new image's write time is moved past the loaded timestamp so it counts as newer
            // even within one clock tick; A's file is left as loaded.
            File.SetLastWriteTimeUtc(path, changed.Timestamp.AddMinutes(1));
            executor.RefreshCover(Album("A", unchangedSong), new[] { unchangedSong }, 156, unchanged);
            executor.RefreshCover(Album("B", changedSong), new[] { changedSong }, 156, changed);
            executor.Shutdown();

            // Only B, the changed cover, was reported, with the reloaded 30x10 size.
            Assert.Equal(new[] { "B" }, found.Keys);
            Assert.Equal(new Size(30, 10), found["B"].Bitmap.Size);
        }

        [Fact]
        public void ReplacedCoverIsWrittenBesideTheSongs()
        {
            string song = files.Mp3("A/1.mp3", "One", "X", "Rock", "A", 1, 1);
            string folder = Path.GetDirectoryName(song);
            CoverData old = CoverFactory.Load(Image("A/old.png", 20, 20, Color.Red));
            CoverData picked = CoverFactory.Load(Image("new.png", 300, 200, Color.Blue));

            // The full-size picked bitmap is written over the old cover's path, while the resized
            // copy is what CoverUpdate reports.
            executor.ReplaceCover(Album("A", song), folder, old, CoverFactory.Resize(picked, 156), picked.Bitmap);
            executor.Shutdown();

            Assert.Equal(old.Path, found["A"].Path);
            using (var written = new Bitmap(old.Path))
                Assert.Equal(new Size(300, 200), written.Size);
            Assert.True(found["A"].Bitmap.Width <= 156);
        }

        [Fact]
        public void ReplacedCoverKeepsTheFormatOfTheChosenImage()
        {
            string song = files.Mp3("A/1.mp3", "One", "X", "Rock", "A", 1, 1);
            CoverData old = CoverFactory.Load(Image("A/old.png", 20, 20, Color.Red));
            string jpeg = Path.Combine(files.Root, "new.jpg");
            using (var image = new Bitmap(new MemoryStream(TestFiles.Png(300, 200, Color.Blue))))
                image.Save(jpeg, ImageFormat.Jpeg);
            CoverData picked = CoverFactory.Load(jpeg);

            executor.ReplaceCover(Album("A", song), Path.GetDirectoryName(song), old, CoverFactory.Resize(picked, 156), picked.Bitmap);
            executor.Shutdown();

            // The written cover takes a .jpeg extension instead of old.png's and holds JPEG data.
            Assert.EndsWith(".jpeg", found["A"].Path);
            using (var written = new Bitmap(found["A"].Path))
                Assert.Equal(ImageFormat.Jpeg, written.RawFormat);
        }
    }
}
