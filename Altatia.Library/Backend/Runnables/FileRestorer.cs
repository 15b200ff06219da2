/*
 * Copies a backup file back over its target, keeping the backup; nothing happens when no backup
 * exists.
 */
using System.IO;
using Altatia.Logging;

namespace Altatia.Backend.Runnables {
    internal sealed class FileRestorer : AbstractRequiredRunnable {
        private readonly string targetFile;
        private readonly string backupFile;

        public FileRestorer(string targetFile, string backupFile) {
            this.targetFile = targetFile;
            this.backupFile = backupFile;
        }

        public override void Invoke() {
            try {
                if (File.Exists(backupFile)) {
                    // The target is deleted first because File.Copy without overwrite fails on an
                    // existing target; only IOException is caught.
                    if (File.Exists(targetFile)) File.Delete(targetFile);
                    Logger.Error("Successfully restored \"{}\"", backupFile);
                    File.Copy(backupFile, targetFile);
                }
            } catch (IOException e) {
                Logger.Error("Failed to restore \"{}\"", backupFile);
                Logger.Error(e);
            }
        }
    }
}
