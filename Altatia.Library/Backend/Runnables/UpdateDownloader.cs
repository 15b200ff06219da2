/*
 * Acts on the newest version reported by the update service. The update is handled only when that
 * version is newer than the running one and not already on disk with the right size. The installer
 * is then either downloaded into Profile/Updates beside the program or announced without a path,
 * as the downloading flag says. The result goes to the executor, after an older update file at
 * another path is deleted.
 */
using System;
using System.IO;
using System.Net;
using Altatia.Backend.Executors;
using Altatia.Backend.Util;
using Altatia.Logging;
using Altatia.Model;
using Version = Altatia.Commons.Version;

namespace Altatia.Backend.Runnables {
    internal sealed class UpdateDownloader : AbstractVersionRunnable {
        private const string PROFILE_FOLDER = "Profile";
        private const string UPDATES_FOLDER = "Updates";

        private readonly UpdateExecutor executor;
        private readonly UpdateFile existing;
        private readonly UpdateUrl latest;
        private readonly bool downloading;

        public UpdateDownloader(UpdateExecutor executor, UpdateFile existing, UpdateUrl latest, bool downloading) {
            this.executor = executor;
            this.existing = existing;
            this.latest = latest;
            this.downloading = downloading;
        }

        public override void Invoke() {
            // Versions compare numerically part by part, so running 1.4 against latest 1.4.0
            // counts as current and nothing happens.
            if (new Version(Updates.CurrentVersion) >= new Version(latest.Version)) return;

            if (existing?.Path != null && existing.Version == latest.Version) {
                FileInfo info = new FileInfo(existing.Path);
                if (info.Exists && info.Length == existing.Size) return; // already downloaded
            }

            // Without downloading, the update is announced with a null path, and size 0 when the
            // service gave no size.
            UpdateFile update = downloading ? Download() : new UpdateFile(latest.Version, latest.Size ?? 0, null);
            // Null means the download failed; the existing update file is then left in place.
            if (update == null) return;

            // The download path depends only on the version, so an incomplete file of the same
            // version is overwritten in place and must not be deleted here.
            if (existing?.Path != null && existing.Path != update.Path) DeleteOldUpdate(existing.Path);
            executor.FireLatestVersion(update);
        }

        private UpdateFile Download() {
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, PROFILE_FOLDER, UPDATES_FOLDER);
            string path = Path.Combine(folder, "Altatia-" + latest.Version + ".exe");
            Directory.CreateDirectory(folder);
            try {
                using (WebClient client = new WebClient()) {
                    client.DownloadFile(latest.URL, path);
                }
            } catch (WebException e) {
                Logger.Error("Failed to download update: {}", latest.URL);
                Logger.Error(e);
                DeleteOldUpdate(path);
                return null;
            }

            long size = new FileInfo(path).Length;
            // With no size from the service, any downloaded length is accepted.
            if (latest.Size != null && size != latest.Size) {
                Logger.Error("Update has {} bytes instead of {}: {}", size, latest.Size, latest.URL);
                DeleteOldUpdate(path);
                return null;
            }

            Logger.Info("Downloaded update {}: \"{}\"", latest.Version, path);
            return new UpdateFile(latest.Version, size, path);
        }
    }
}
