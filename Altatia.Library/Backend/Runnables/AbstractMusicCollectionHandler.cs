/*
 * Reads tags from audio files into SongData records and reports them in batches. ReadAll pulls one
 * folder's file list at a time from a FileSystemBrowser, Read turns each path into a SongData, and
 * the whole batch is fired once the set is done, followed by a progress fraction. Cancellation is
 * checked before every file, so a canceled run stops mid-batch without reporting that batch.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Altatia.Backend.Executors;
using Altatia.Backend.Util;
using Altatia.Logging;
using Altatia.Model;
using TagLib;
using static TagLib.ByteVector;
using File = TagLib.File;

namespace Altatia.Backend.Runnables {
    internal abstract class AbstractMusicCollectionHandler : AbstractOptionalRunnable {
        private readonly FileSystemExecutor executor;

        /// <summary>
        /// TagLib's Latin-1 mode is a process-wide static switch, set once here before any instance
        /// reads a file.
        /// </summary>
        static AbstractMusicCollectionHandler() {
            UseBrokenLatin1Behavior = true;
        }

        internal AbstractMusicCollectionHandler(FileSystemExecutor executor) {
            this.executor = executor;
        }

        protected FileSystemExecutor Executor {
            get { return executor; }
        }

        /// <summary>
        /// Returns the description of the first codec whose media types equal Audio exactly, or
        /// null when none does; the enumerator is disposed on both paths.
        /// </summary>
        protected static string GetFirst(IEnumerator<ICodec> enumerator) {
            while (enumerator.MoveNext()) {
                ICodec codec = enumerator.Current;
                if (codec.MediaTypes == MediaTypes.Audio) {
                    enumerator.Dispose();
                    return codec.Description;
                }
            }

            enumerator.Dispose();
            return null;
        }

        /// <summary>
        /// Zero means the tag field is unset and values above int.MaxValue cannot fit, so both
        /// become null; a track number of 7 stays 7.
        /// </summary>
        protected static int? Normalize(uint value) {
            return value <= 0 || value > int.MaxValue ? null : (int?) value;
        }

        protected static string Normalize(string value) {
            if (value == null) return null;
            // Only space, tab, LF and CR are stripped, and a value made only of those characters
            // becomes null.
            value = value.Trim('\u0020', '\u0009', '\u000A', '\u000D');
            return value.Length == 0 ? null : value;
        }

        protected static IList<string> Normalize(string[] values) {
            // A missing array yields an empty list rather than null, and blank entries are
            // dropped, so " Foo " and "" become just "Foo".
            if (values == null) return new List<string>(0);
            List<string> result = new List<string>();
            foreach (string value in values) {
                string temp = Normalize(value);
                if (temp != null) result.Add(temp);
            }

            return result;
        }

        protected void ReadAll(FileSystemBrowser browser) {
            // Read returns false only on cancellation, which ends the walk without a progress
            // report; once sets totalling 30 of 120 files are read, 0.25 is reported.
            for (IList<string> files = browser.NextFileSet(); files != null; files = browser.NextFileSet()) {
                if (!Read(files)) return;
                Executor.FireProceeded((double) browser.ProcessedFiles / browser.TotalFiles);
            }
        }

        protected bool Read(IList<string> files) {
            List<SongData> songs = new List<SongData>();
            for (int i = 0; i < files.Count; i++) {
                // Songs already read in this set are discarded on cancel, since the batch is fired
                // only after the loop.
                if (IsCanceled) return false;
                Read(files[i], songs);
            }

            // Fired even when no file in the set yielded a song, with an empty list.
            executor.FireUpdated(songs);
            return true;
        }

        private static void Read(string path, ICollection<SongData> songs) {
            try {
                using (File file = File.Create(path)) {
                    Properties properties = file.Properties;
                    if (properties != null && properties.MediaTypes == MediaTypes.Audio) {
                        Tag tag = file.Tag;
                        FileInfo info = new FileInfo(path);
                        long length = info.Length;
                        DateTime timestamp = info.LastWriteTimeUtc;
                        TimeSpan duration = properties.Duration;
                        string format = GetFirst(properties.Codecs.GetEnumerator());
                        int? bitrate = properties.AudioBitrate > 0 ? properties.AudioBitrate : (int?) null;
                        // Without a usable title tag, the file name with its extension is used as
                        // the title.
                        string title = Normalize(tag.Title) ?? Path.GetFileName(path);
                        IList<string> artists = Normalize(tag.Performers);
                        IList<string> genres = Normalize(tag.Genres);
                        string album = Normalize(tag.Album);
                        int? disc = Normalize(tag.Disc);
                        int? track = Normalize(tag.Track);
                        songs.Add(new SongData(path, length, timestamp, duration, format, bitrate, title, artists,
                            genres, album, disc, track));
                    } else {
                        Logger.Error("\"{}\" is not a valid audio file", path);
                    }
                }
            } catch (UnsupportedFormatException) {
                Logger.Error("\"{}\" is not supported", path);
            } catch (CorruptFileException) {
                Logger.Error("\"{}\" is corrupted", path);
            } catch (ArgumentOutOfRangeException) {
                Logger.Error("\"{}\" is corrupted", path);
            } catch (FileNotFoundException) {
                Logger.Error("File \"{}\" does not exist", path);
            } catch (DirectoryNotFoundException) {
                Logger.Error("Directory of file \"{}\" does not exist", path);
            } catch (UnauthorizedAccessException) {
                Logger.Error("Access denied for \"{}\"", path);
            }
        }
    }
}
