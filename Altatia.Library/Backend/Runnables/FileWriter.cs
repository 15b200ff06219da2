/*
 * Writes bytes to a target file after moving any existing copy aside as the backup, which
 * FileRestorer can copy back.
 */
using System.IO;
using Altatia.Logging;

namespace Altatia.Backend.Runnables {
    internal sealed class FileWriter : AbstractRequiredRunnable {
        private readonly string targetFile;
        private readonly string backupFile;
        private readonly byte[] data;

        public FileWriter(string targetFile, string backupFile, byte[] data) {
            this.targetFile = targetFile;
            this.backupFile = backupFile;
            this.data = data;
        }

        public override void Invoke() {
            // save existing settings in backup
            try {
                if (File.Exists(targetFile)) {
                    // Move fails if the destination exists, so an older backup is deleted first
                    // and only one generation is kept.
                    if (File.Exists(backupFile)) File.Delete(backupFile);
                    File.Move(targetFile, backupFile);
                }
            } catch (IOException e) {
                Logger.Error(e);
            }

            // write new settings to file
            try {
                // Runs even if the backup step failed; FileMode.Create truncates any file still in
                // place.
                using (FileStream stream = File.Open(targetFile, FileMode.Create, FileAccess.Write)) {
                    stream.Write(data, 0, data.Length);
                }
            } catch (IOException e) {
                Logger.Error(e);
            }
        }
    }
}
