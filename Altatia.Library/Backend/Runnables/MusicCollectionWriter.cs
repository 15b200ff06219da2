/*
 * Writes the edited title, artists, genres, album, disc and track of each song into its audio file
 * with TagLib, saving file by file. Failures are caught per song, so the remaining songs are still
 * written. IO and access errors also register the song as failed with the executor, while
 * unsupported or corrupt files are only logged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Altatia.Backend.Executors;
using Altatia.Logging;
using Altatia.Model;
using TagLib;
using File = TagLib.File;

namespace Altatia.Backend.Runnables {
    internal sealed class MusicCollectionWriter : AbstractRequiredRunnable {
        private readonly FileSystemExecutor executor;
        private readonly ICollection<SongData> data;

        public MusicCollectionWriter(FileSystemExecutor executor, ICollection<SongData> data) {
            this.executor = executor;
            this.data = data;
        }

        public override void Invoke() {
            foreach (SongData song in data) {
                try {
                    using (File file = File.Create(song.Path)) {
                        Tag tag = file.Tag;
                        tag.Title = song.Title;
                        tag.Performers = new List<string>(song.Artists).ToArray();
                        tag.Genres = new List<string>(song.Genres).ToArray();
                        tag.Album = song.Album;
                        // A missing disc or track is written as 0, e.g. Disc null gives tag.Disc
                        // 0.
                        tag.Disc = (uint) (song.Disc ?? 0);
                        tag.Track = (uint) (song.Track ?? 0);
                        // Saving inside the using block writes the tags before the file is
                        // disposed.
                        file.Save();
                    }
                } catch (UnsupportedFormatException) {
                    Logger.Error("\"{}\" is not supported", song.Path);
                } catch (CorruptFileException) {
                    Logger.Error("\"{}\" is corrupted", song.Path);
                } catch (IOException e) {
                    Logger.Error("Failed to write \"{}\"", song.Path);
                    Logger.Error(e);
                    executor.AddFailedSong(song);
                } catch (UnauthorizedAccessException) {
                    Logger.Error("Access denied for \"{}\"", song.Path);
                    executor.AddFailedSong(song);
                }
            }
        }
    }
}
