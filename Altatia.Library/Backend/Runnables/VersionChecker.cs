/*
 * Queries the update service for the newest version. Once the answer arrives, it schedules an
 * UpdateDownloader on the same executor with that answer, the known update file and the download
 * flag, so the decision and any download happen there.
 */
using Altatia.Backend.Executors;
using Altatia.Backend.Util;
using Altatia.Model;

namespace Altatia.Backend.Runnables {
    internal sealed class VersionChecker : AbstractVersionRunnable {
        private readonly UpdateExecutor executor;
        private readonly UpdateFile existing;
        private readonly bool downloading;

        public VersionChecker(UpdateExecutor executor, UpdateFile existing, bool downloading) {
            this.executor = executor;
            this.existing = existing;
            this.downloading = downloading;
        }

        public override void Invoke() {
            // the answer arrives on another thread: handle it on the executor's
            Updates.CheckNewestVersion(latest => executor.Schedule(new UpdateDownloader(executor, existing, latest, downloading)));
        }
    }
}
