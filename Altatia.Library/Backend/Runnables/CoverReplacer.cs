/*
 * Applies a chosen cover for an album and reports the outcome through the executor. Invoke takes
 * one of four paths: clear the cover, accept a picture already under the album's root folder,
 * overwrite the album's existing standalone cover file, or write a new file named cover under the
 * root. The file is written from originalImage, while the reported bitmap is newCover's.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Altatia.Backend.Executors;
using Altatia.Backend.Util;
using Altatia.Logging;
using Altatia.Model;

namespace Altatia.Backend.Runnables {
    internal sealed class CoverReplacer : AbstractRequiredRunnable {
        private const string DEFAULT_COVER_NAME = "cover";

        private readonly FileSystemExecutor executor;
        private readonly Album album;
        private readonly string rootPath;
        private readonly CoverData oldCover;
        private readonly CoverData newCover;
        private readonly Bitmap originalImage;

        public CoverReplacer(FileSystemExecutor executor, Album album, string rootPath, CoverData oldCover,
            CoverData newCover, Bitmap originalImage) {
            this.executor = executor;
            this.album = album;
            this.rootPath = rootPath;
            this.oldCover = oldCover;
            this.newCover = newCover;
            this.originalImage = originalImage;
        }

        public override void Invoke() {
            // A missing new cover, or one without a path, reports an empty CoverData with no path
            // or bitmap, which clears the album's cover.
            if (newCover == null || newCover.Path == null) {
                executor.FireFoundCover(album, new CoverData(null, DateTime.UtcNow, null, CoverFactory.DpiX, CoverFactory.DpiY));
            } else if (newCover.Path.StartsWith(rootPath, StringComparison.OrdinalIgnoreCase)) {
                executor.FireFoundCover(album, newCover);
            } else if (oldCover != null && oldCover.Path != null &&
                       oldCover.Path.StartsWith(rootPath, StringComparison.OrdinalIgnoreCase) &&
                       !CoverFactory.IsAudioFile(oldCover.Path)) {
                // Keeps the old file's name and folder but takes the new format's extension, so
                // folder.jpg replaced by a PNG becomes folder.png; audio files are excluded above,
                // so embedded art is never deleted here.
                string path = Path.ChangeExtension(oldCover.Path, GetExtension());
                // Delete old cover
                try {
                    File.Delete(oldCover.Path);
                    // Create new cover
                    SaveAndFire(path);
                } catch (Exception e) {
                    Logger.Error("Failed to save cover to \"{}\"", path);
                    Logger.Error(e);
                    // fallthru
                    path = Path.Combine(rootPath, DEFAULT_COVER_NAME + GetExtension());
                    try {
                        SaveAndFire(path);
                    } catch (Exception ex) {
                        Logger.Error("Failed to save cover to \"{}\"", path);
                        Logger.Error(ex);
                    }
                }
            } else {
                string path = Path.Combine(rootPath, DEFAULT_COVER_NAME + GetExtension());
                try {
                    SaveAndFire(path);
                } catch (Exception e) {
                    Logger.Error("Failed to save cover to \"{}\"", path);
                    Logger.Error(e);
                }
            }
        }

        /// <summary>
        /// Maps the raw format to an extension, else reuses newCover's extension, whose path is
        /// non-null on every branch that saves.
        /// </summary>
        private String GetExtension() {
            ImageFormat format = originalImage.RawFormat;
            if (ImageFormat.Jpeg.Equals(format)) return ".jpeg";
            if (ImageFormat.Png.Equals(format)) return ".png";
            if (ImageFormat.Bmp.Equals(format) || ImageFormat.MemoryBmp.Equals(format)) return ".bmp";
            return Path.GetExtension(newCover.Path);
        }

        private void SaveAndFire(string path) {
            // A Bitmap copy reports MemoryBmp as its raw format, so the format comes from the
            // original; MemoryBmp itself is written as BMP.
            using (Bitmap copy = new Bitmap(originalImage)) {
                copy.Save(path, ImageFormat.MemoryBmp.Equals(originalImage.RawFormat) ? ImageFormat.Bmp : originalImage.RawFormat);
            }
            // The file's own write time is stored so CoverUpdater's timestamp check sees this
            // cover as current.
            DateTime timestamp = File.GetLastWriteTimeUtc(path);
            executor.FireFoundCover(album, new CoverData(path, timestamp, newCover.Bitmap, newCover.DpiX, newCover.DpiY));
        }
    }
}
