/*
 * Brings a known song collection up to date with a folder. Known songs whose file no longer exists
 * are reported as deleted in one batch. Songs whose file keeps its length and UTC write time go to
 * the browser as unchanged. The browser's findings under the folder are then read through the base
 * class, with started and finished fired around all of it.
 */
using System.Collections.Generic;
using System.IO;
using Altatia.Backend.Executors;
using Altatia.Backend.Util;
using Altatia.Model;

namespace Altatia.Backend.Runnables {
    internal sealed class MusicCollectionUpdater : AbstractMusicCollectionHandler {
        private readonly string path;
        private readonly ICollection<SongData> existing;

        public MusicCollectionUpdater(FileSystemExecutor executor, string path, ICollection<SongData> existing) :
            base(executor) {
            this.path = path;
            this.existing = existing;
        }

        public override void Invoke() {
            Executor.FireStarted();
            try {
                // known songs which are unchanged are not read again, the ones whose file is gone are deleted
                ISet<string> unchanged = new HashSet<string>();
                List<string> deleted = new List<string>();
                foreach (SongData song in existing) {
                    FileInfo info = new FileInfo(song.Path);
                    // A file that exists but differs in length or write time lands in neither
                    // list, so it is treated like a new file.
                    if (!info.Exists) deleted.Add(song.Path);
                    else if (info.Length == song.Size && info.LastWriteTimeUtc == song.Timestamp) unchanged.Add(song.Path);
                }

                if (deleted.Count > 0) Executor.FireDeleted(deleted);

                FileSystemBrowser browser = new FileSystemBrowser(path, FileExtensions.AUDIO_EXTENSIONS);
                browser.Initialize(unchanged, () => IsCanceled);
                ReadAll(browser);
            } finally {
                Executor.FireFinished();
            }
        }
    }
}
