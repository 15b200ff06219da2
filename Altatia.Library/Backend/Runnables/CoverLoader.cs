/*
 * Searches the album's paths for the largest cover picture, resizes it to the target size and
 * reports it, unless canceled. Directories are scanned one level deep for image files, while a
 * path naming a file is loaded whatever its type, so audio files contribute embedded art.
 */
using System.Collections.Generic;
using System.IO;
using Altatia.Backend.Executors;
using Altatia.Backend.Util;
using Altatia.Logging;
using Altatia.Model;

namespace Altatia.Backend.Runnables {
    internal sealed class CoverLoader : AbstractCoverHandler {
        public CoverLoader(FileSystemExecutor executor, Album album, IList<string> paths, int size) : base(executor,
            album, paths, size) {}

        public override void Invoke() {
            CoverData cover = FindCover();
            // A result found just before cancellation is dropped rather than reported.
            if (IsCanceled) {
                Logger.Info("Aborted searching cover");
                return;
            }

            if (cover != null) FireFound(cover);
        }

        /// <summary>
        /// Keeps the cover with the most pixels and disposes every other bitmap passed in; on a tie
        /// the earlier one wins, so an earlier 500x500 beats a later 400x625.
        /// </summary>
        private static CoverData GetLargest(params CoverData[] covers) {
            CoverData max = null;
            foreach (CoverData cover in covers) {
                if (cover == null || max != null && cover.Bitmap.Width * cover.Bitmap.Height <= max.Bitmap.Width * max.Bitmap.Height) {
                    cover?.Bitmap.Dispose();
                    continue;
                }
                max?.Bitmap.Dispose();
                max = cover;
            }

            return max;
        }

        private CoverData FindCover() {
            CoverData cover = null;
            foreach (string path in Paths) {
                if (Directory.Exists(path)) {
                    foreach (string file in Directory.GetFiles(path)) {
                        if (IsCanceled) return null;
                        if (CoverFactory.IsImageFile(file)) cover = GetLargest(cover, CoverFactory.Load(file));
                    }
                } else if (File.Exists(path)) {
                    if (IsCanceled) return null;
                    cover = GetLargest(cover, CoverFactory.Load(path));
                }
            }

            return IsCanceled || cover == null ? null : CoverFactory.Resize(cover, Size);
        }
    }
}
