/*
 * Walks a folder tree and collects, for each folder, the files whose extensions match, then hands
 * those lists out one folder at a time with running counts for progress. Initialize must run
 * before NextFileSet, and running it again discards the previous walk. A cancellation callback can
 * cut the walk short, keeping whatever was gathered.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Altatia.Logging;

namespace Altatia.Backend.Util {
    internal sealed class FileSystemBrowser {
        private readonly string root;
        private readonly string[] extensions;
        /// <summary>
        /// One list per folder that had matching files; folders without any add nothing.
        /// </summary>
        private readonly IList<IList<string>> directories;
        /// <summary>
        /// Next list to hand out; -1 until Initialize runs.
        /// </summary>
        private int index;
        private int total;
        private int processed;

        internal FileSystemBrowser(string root, string[] extensions) {
            this.root = root;
            this.extensions = extensions;
            directories = new List<IList<string>>();
            index = -1;
            total = 0;
            processed = 0;
        }

        internal bool IsInitialized {
            get { return index >= 0; }
        }

        internal string Root {
            get { return root; }
        }

        internal int TotalFiles {
            get { return total; }
        }

        internal int ProcessedFiles {
            get { return processed; }
        }

        internal void Initialize(Func<bool> canceled) {
            Initialize(new HashSet<string>(), canceled);
        }

        internal void Initialize(ISet<string> excludes, Func<bool> canceled) {
            directories.Clear();
            index = 0;
            total = 0;
            processed = 0;
            Browse(root, excludes, canceled);
        }

        internal IList<string> NextFileSet() {
            if (index > directories.Count - 1) return null;
            // With lists of 3 and 5 files, calls return them with ProcessedFiles at 3 then 8, and
            // the third call returns null.
            IList<string> songs = directories[index++];
            processed += songs.Count;
            return songs;
        }

        private void Browse(string directory, ISet<string> excludes, Func<bool> canceled) {
            DirectoryInfo info = new DirectoryInfo(directory);
            // Folders marked System are skipped, except a drive root, so browsing can start at
            // one.
            if (info.Attributes.HasFlag(FileAttributes.System) && !info.Root.FullName.Equals(info.FullName)) return;

            if (!canceled.Invoke()) {
                try {
                    List<string> files = new List<string>();
                    foreach (string path in Directory.GetFiles(directory)) {
                        // Excludes are matched against the full path strings from
                        // Directory.GetFiles, using the set's own comparer.
                        if (!excludes.Contains(path) && IsSupported(path)) {
                            files.Add(path);
                        }
                    }

                    // A folder's files are listed before its subfolders, so lists come out parent
                    // first.
                    if (files.Count > 0) {
                        total += files.Count;
                        directories.Add(files);
                    }
                } catch (UnauthorizedAccessException) {
                    Logger.Error("Access denied for \"{}\"", directory);
                    // If a folder's files cannot be listed, its subfolders are not visited either.
                    return;
                } catch (DirectoryNotFoundException) {
                    Logger.Error("Directory \"{}\" does not exist", directory);
                    return;
                }
            }

            if (!canceled.Invoke()) {
                try {
                    foreach (string sub in Directory.GetDirectories(directory)) {
                        Browse(sub, excludes, canceled);
                    }
                } catch (UnauthorizedAccessException) {
                    Logger.Error("Access denied for \"{}\"", directory);
                } catch (DirectoryNotFoundException) {
                    Logger.Error("Directory \"{}\" does not exist", directory);
                }
            }
        }

        private bool IsSupported(string path) {
            foreach (string extension in extensions) {
                if (path.EndsWith(extension, StringComparison.OrdinalIgnoreCase)) return true;
            }

            return false;
        }
    }
}
