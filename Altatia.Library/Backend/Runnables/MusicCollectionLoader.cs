/*
 * Browses the directory tree at the given path for files with audio extensions and hands the
 * result to the base class's ReadAll, with started and finished notifications on the
 * FileSystemExecutor around the work.
 */
using Altatia.Backend.Executors;
using Altatia.Backend.Util;

namespace Altatia.Backend.Runnables {
    internal sealed class MusicCollectionLoader : AbstractMusicCollectionHandler {
        private readonly string path;

        public MusicCollectionLoader(FileSystemExecutor executor, string path) : base(executor) {
            this.path = path;
        }

        public override void Invoke() {
            Executor.FireStarted();
            try {
                FileSystemBrowser browser = new FileSystemBrowser(path, FileExtensions.AUDIO_EXTENSIONS);
                browser.Initialize(() => IsCanceled);
                ReadAll(browser);
            } finally {
                // Runs in finally so the finished notification follows the started one even when
                // browsing or reading throws.
                Executor.FireFinished();
            }
        }
    }
}
