using System.Collections.Generic;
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
                for (IList<string> files = browser.NextFileSet(); files != null; files = browser.NextFileSet()) {
                    if (!Read(files)) return;
                    Executor.FireProceeded((double) browser.ProcessedFiles / browser.TotalFiles);
                }
            } finally {
                Executor.FireFinished();
            }
        }
    }
}
