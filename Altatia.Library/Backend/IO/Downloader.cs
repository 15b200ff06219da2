/*
 * Downloads one URL asynchronously into a randomly named file in the temp folder and reports the
 * outcome through events: Done with the file path on success, Failed with the URL on error.
 * Download starts the transfer, and Dispose cancels it.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using Altatia.Logging;

namespace Altatia.Backend.IO {
    public sealed class Downloader : IDisposable {
        private readonly Uri url;
        private readonly string file;
        private readonly WebClient client;

        public Downloader(Uri url) {
            this.url = url;
            // The target path is fixed once per instance, so every download of this object writes
            // to the same file.
            file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            client = new WebClient();
            client.DownloadFileCompleted += Completed;
        }

        public event Action<string> Done;

        public event Action<Uri> Failed;

        public void Download() {
            Logger.Info("Download \"{}\"", url);
            client.DownloadFileAsync(url, file);
        }

        public void Dispose() {
            client.CancelAsync();
            client.Dispose();
        }

        private void Completed(object sender, AsyncCompletedEventArgs e) {
            // a canceled or failed download leaves no file behind
            if (e.Cancelled || e.Error != null) File.Delete(file);
            // A canceled transfer, as after Dispose, raises neither event once its partial file is
            // deleted.
            if (e.Cancelled) return;
            if (e.Error != null) {
                Logger.Error("Failed to download \"{}\"", url);
                Logger.Error(e.Error);
                Failed?.Invoke(url);
            } else {
                Done?.Invoke(file);
            }
        }
    }
}
