/*
 * Gives each test its own folder under the system temp directory, which is created in the
 * constructor and deleted with everything in it by Dispose. Mp3 writes a short file of silent
 * frames into that folder, and Tag then writes its tags through TagLib. Png returns the bytes of a
 * single-coloured image, which tests save as covers. As an IExceptionHandler the object is handed
 * to a BackendService, and tests check afterwards that nothing reached Reported. Wait and TIMEOUT
 * put one upper limit on how long tests block.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using Altatia.Backend;

namespace Altatia.Tests.Backend
{
    /// <summary>
    /// A temporary folder for one test with small MP3 files of silence tagged by TagLib.
    /// </summary>
    internal sealed class TestFiles : IDisposable, IExceptionHandler
    {
        /// <summary>
        /// Twenty seconds. Wait uses it, and so do the polling loops of the frontend tests, so a
        /// hung test fails instead of blocking the run.
        /// </summary>
        internal static readonly TimeSpan TIMEOUT = TimeSpan.FromSeconds(20);

        /// <summary>
        /// The "N" format is 32 hex digits with no hyphens, so every instance gets a fresh folder
        /// that no other test shares.
        /// </summary>
        internal readonly string Root = Path.Combine(Path.GetTempPath(), "altatia-" + Guid.NewGuid().ToString("N"));
        internal readonly List<Exception> Reported = new List<Exception>();

        internal TestFiles()
        {
            Directory.CreateDirectory(Root);
        }

        public void Report(Exception exception)
        {
            // Locking the list keeps concurrent Report calls from colliding. Tests read Reported
            // only after shutting the backend down.
            lock (Reported)
                Reported.Add(exception);
        }

        /// <summary>
        /// Writes 20 MPEG-1 layer III frames of silence (128 kbit/s, 44.1 kHz) and tags them.
        /// </summary>
        internal string Mp3(string file, string title, string artist, string genre, string album, uint disc, uint track, byte[] picture = null)
        {
            string path = Path.Combine(Root, file);
            // Creates subfolders such as Music/A, so callers can pass nested relative paths.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // A 128 kbit/s, 44.1 kHz layer III frame is 144 × 128000 / 44100 ≈ 417.96 bytes, which
            // is 417 without the padding bit. Twenty such frames of 1152 samples each last about
            // 0.52 s.
            byte[] data = new byte[20 * 417];
            for (int i = 0; i < data.Length; i += 417)
            {
                // Only the four-byte header of each frame is set. The rest of the frame stays
                // zero, which is the silence the summary describes.
                data[i] = 0xFF;
                data[i + 1] = 0xFB;
                data[i + 2] = 0x90;
                data[i + 3] = 0xC4;
            }
            File.WriteAllBytes(path, data);
            Tag(path, title, artist, genre, album, disc, track, picture);
            return path;
        }

        /// <summary>
        /// Overwrites the title and album, and sets the performers and genres to one entry each.
        /// Pictures are replaced only when picture is given; otherwise the file keeps the ones it
        /// has.
        /// </summary>
        internal static void Tag(string path, string title, string artist, string genre, string album, uint disc, uint track, byte[] picture = null)
        {
            using (TagLib.File file = TagLib.File.Create(path))
            {
                file.Tag.Title = title;
                file.Tag.Performers = new[] { artist };
                file.Tag.Genres = new[] { genre };
                file.Tag.Album = album;
                file.Tag.Disc = disc;
                file.Tag.Track = track;
                if (picture != null)
                    file.Tag.Pictures = new TagLib.IPicture[] { new TagLib.Picture(new TagLib.ByteVector(picture)) };
                file.Save();
            }
        }

        /// <summary>
        /// Fills a width × height bitmap with one colour and returns it encoded as PNG.
        /// </summary>
        internal static byte[] Png(int width, int height, Color color)
        {
            using (Bitmap bitmap = new Bitmap(width, height))
            using (MemoryStream stream = new MemoryStream())
            {
                // The Graphics is disposed before Save, so the drawing is finished when the bitmap
                // is encoded.
                using (Graphics graphics = Graphics.FromImage(bitmap))
                    graphics.Clear(color);
                bitmap.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }

        internal static void Wait(ManualResetEventSlim signal)
        {
            // Turns a false return into a TimeoutException, so a signal that never comes fails the
            // test.
            if (!signal.Wait(TIMEOUT))
                throw new TimeoutException();
        }

        public void Dispose()
        {
            Directory.Delete(Root, true);
        }
    }
}
