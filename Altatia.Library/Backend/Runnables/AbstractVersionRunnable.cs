/*
 * Gives version runnables a helper that deletes a leftover update file and then its folder if that
 * folder is left empty.
 */
using System.IO;
using Altatia.Logging;
using Altatia.Model;

namespace Altatia.Backend.Runnables {
    internal abstract class AbstractVersionRunnable : AbstractOptionalRunnable {
        protected static void DeleteOldUpdate(string path) {
            if (path == null) return;

            if (File.Exists(path)) {
                try {
                    File.Delete(path);
                } catch (IOException) {
                } // ignore
            }

            string directory = Path.GetDirectoryName(path);
            DirectoryInfo dir = new DirectoryInfo(directory);
            // The folder is removed only when it has no files or subfolders; IO errors on either
            // delete are ignored.
            if (!dir.Exists || dir.GetFiles().Length != 0 || dir.GetDirectories().Length != 0) return;

            try {
                Directory.Delete(directory);
            } catch (IOException) {
            } // ignore
        }
    }
}
