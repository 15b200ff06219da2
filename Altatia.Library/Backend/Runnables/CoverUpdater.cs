/*
 * Rechecks a cover found earlier and reports a refreshed one when its file changed or the display
 * DPI differs from the one it was sized for. A deleted cover is cleared and a full search queued;
 * an unchanged cover triggers nothing.
 */
using System.Collections.Generic;
using System.IO;
using Altatia.Backend.Executors;
using Altatia.Backend.Util;
using Altatia.Logging;
using Altatia.Model;

namespace Altatia.Backend.Runnables {
    internal sealed class CoverUpdater : AbstractCoverHandler {
        private readonly CoverData existingCover;

        public CoverUpdater(FileSystemExecutor executor, Album album, IList<string> paths, int size,
            CoverData existingCover) : base(executor, album, paths, size) {
            this.existingCover = existingCover;
        }

        public override void Invoke() {
            string path = existingCover.Path;
            if (!File.Exists(path)) {
                Logger.Info("Cover from file \"{}\" has been deleted", path);
                // If the cover could not be found, it was deleted, the earlier found cover is invalid and must be found again
                FireFound(null);
                Reload();
            } else if (File.GetLastWriteTimeUtc(path) != existingCover.Timestamp ||
                       CoverFactory.DpiX != existingCover.DpiX || CoverFactory.DpiY != existingCover.DpiY) {
                CoverData newCover = CoverFactory.Load(path);
                if (IsCanceled) {
                    Logger.Info("Aborted searching cover");
                    return;
                }
                if (newCover == null) {
                    Logger.Error("Failed to open file \"{}\"", path);
                    return;
                }

                FireFound(CoverFactory.Resize(newCover, Size));
                // A cover taken from a non-image file, such as an audio file's embedded art, is
                // followed by a full search whose result can replace it.
                if (!CoverFactory.IsImageFile(path)) Reload();
            }
        }
    }
}
