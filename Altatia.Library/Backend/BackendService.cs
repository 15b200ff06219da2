/*
 * Owns the three backend executors and gives callers one place to reach, abort and stop them. All
 * three are built with the same exception handler. AbortLoading cancels play-queue and file-system
 * work but leaves the updater alone, while Shutdown stops all three.
 */
using Altatia.Backend.Executors;

namespace Altatia.Backend {
    public sealed class BackendService {
        private readonly PlayQueueExecutor playQueueExecutor;
        private readonly FileSystemExecutor fileSystemExecutor;
        private readonly UpdateExecutor updateExecutor;

        public BackendService(IExceptionHandler handler) {
            playQueueExecutor = new PlayQueueExecutor(handler);
            fileSystemExecutor = new FileSystemExecutor(handler);
            updateExecutor = new UpdateExecutor(handler);
        }

        public PlayQueueExecutor PlayQueue {
            get { return playQueueExecutor; }
        }

        public FileSystemExecutor FileSystem {
            get { return fileSystemExecutor; }
        }

        public UpdateExecutor Updater {
            get { return updateExecutor; }
        }

        /// <summary>
        /// Update work keeps running here; only loading work is aborted.
        /// </summary>
        public void AbortLoading() {
            playQueueExecutor.Abort();
            fileSystemExecutor.Abort();
        }

        public void Shutdown() {
            playQueueExecutor.Shutdown();
            fileSystemExecutor.Shutdown();
            updateExecutor.Shutdown();
        }
    }
}
