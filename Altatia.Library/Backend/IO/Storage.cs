/*
 * Reads and writes the library as one binary record: a header string, the settings, the playback
 * state, then optionally the music collection with its songs, album covers and playlists. Save
 * builds the bytes in memory, and Read mirrors it field by field in the same order, so both sides
 * must change together. Load tries candidate files in turn, returns the first that reads
 * completely, and has the FileSystemExecutor restore the first file from a readable backup. Values
 * that may be absent are written as a bool flag followed by the value only when the flag is true.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Altatia.Backend.Executors;
using Altatia.Logging;
using Altatia.Model;

namespace Altatia.Backend.IO {
    public static class Storage {
        /// <summary>
        /// Compared exactly on read; a file whose first string differs is rejected by Read.
        /// </summary>
        private const string HEADER = "Altatia library 1";

        /// <summary>
        /// files[0] is the primary file and later entries are fallbacks. Example: files = {main,
        /// backup} with main corrupt; Read(main) gives null, Read(backup) succeeds,
        /// RestoreData(main, backup) is called and the backup's library is returned. If nothing
        /// reads, including for an empty array, a new empty Library is returned.
        /// </summary>
        public static Library Load(FileSystemExecutor executor, string[] files) {
            for (int i = 0; i < files.Length; i++) {
                Library library = Read(files[i]);
                if (library != null) {
                    // the first file is the one written, restore it from the backup which could be read
                    if (i > 0) executor.RestoreData(files[0], files[i]);
                    return library;
                }
            }

            return new Library();
        }

        /// <summary>
        /// Returns the bytes rather than writing a file; ToArray still works on the MemoryStream
        /// after the writer has closed it.
        /// </summary>
        public static byte[] Save(Library library) {
            MemoryStream stream = new MemoryStream();
            using (BinaryWriter writer = new BinaryWriter(stream)) {
                writer.Write(HEADER);

                Settings settings = library.Settings;
                writer.Write(settings.Volume);
                WriteString(writer, settings.Locale);
                writer.Write((int) settings.Resume);
                writer.Write(settings.AutoUpdating);
                // Presence flag; Read takes version, size and path only when it is true.
                writer.Write(settings.Update != null);
                if (settings.Update != null) {
                    // Version goes through the plain string write, which throws on null, while the
                    // path goes through WriteString and may be null.
                    writer.Write(settings.Update.Version);
                    writer.Write(settings.Update.Size);
                    WriteString(writer, settings.Update.Path);
                }

                // When the playback is not to be stored, an empty placeholder keeps the layout
                // fixed; its Store of false is written too, so the choice survives a reload.
                Playback playback = library.Playback.Store ? library.Playback : new Playback(new string[0], null, TimeSpan.Zero, false);
                WriteStrings(writer, playback.Files);
                WriteString(writer, playback.CurrentFile);
                writer.Write(playback.CurrentPosition.Ticks);
                writer.Write(playback.Store);

                MusicCollection collection = library.MusicCollection;
                // Presence flag; without a collection the record ends right after the playback.
                writer.Write(collection != null);
                if (collection != null) {
                    writer.Write(collection.Path);
                    // The count comes first so Read knows how many ReadSong calls to make.
                    writer.Write(collection.Songs.Count);
                    foreach (Song song in collection.Songs) WriteSong(writer, song.Data);

                    // Only albums with cover data are written, so the count is of covered albums;
                    // Read matches each back to an album by name.
                    List<Album> covered = new List<Album>();
                    foreach (Album album in collection.Albums) {
                        if (album.CoverData != null) covered.Add(album);
                    }

                    writer.Write(covered.Count);
                    foreach (Album album in covered) {
                        writer.Write(album.Name);
                        WriteCover(writer, album.CoverData);
                    }

                    writer.Write(collection.Playlists.Count);
                    foreach (Playlist playlist in collection.Playlists) {
                        writer.Write(playlist.Name);
                        writer.Write(playlist.Songs.Count);
                        // Playlists keep song paths only; Read resolves them through FindSong and
                        // drops paths it cannot find.
                        foreach (Song song in playlist.Songs) writer.Write(song.Path);
                    }
                }
            }

            return stream.ToArray();
        }

        /// <summary>
        /// Returns null for a missing file and for any exception while parsing, which makes Load
        /// move on to the next candidate.
        /// </summary>
        private static Library Read(string file) {
            if (!File.Exists(file)) return null;
            try {
                using (BinaryReader reader = new BinaryReader(File.OpenRead(file))) {
                    if (reader.ReadString() != HEADER) throw new InvalidDataException("Unknown header");

                    Library library = new Library();
                    Settings settings = library.Settings;
                    settings.Volume = reader.ReadSingle();
                    settings.Locale = ReadString(reader);
                    settings.Resume = (ResumeMode) reader.ReadInt32();
                    settings.AutoUpdating = reader.ReadBoolean();
                    if (reader.ReadBoolean()) {
                        // C# evaluates arguments left to right, so version, size and path are read
                        // in the order Save wrote them.
                        settings.Update = new UpdateFile(reader.ReadString(), reader.ReadInt64(), ReadString(reader));
                    }

                    // Left-to-right evaluation again matches the write order: files, current file,
                    // position ticks, store flag.
                    library.Playback = new Playback(ReadStrings(reader), ReadString(reader),
                        TimeSpan.FromTicks(reader.ReadInt64()), reader.ReadBoolean());

                    if (reader.ReadBoolean()) {
                        MusicCollection collection = library.ReplaceMusicCollection(reader.ReadString());
                        List<SongData> songs = new List<SongData>();
                        // Counts are read once and counted down, so a count of zero or less reads
                        // nothing.
                        for (int i = reader.ReadInt32(); i > 0; i--) songs.Add(ReadSong(reader));
                        collection.Update(songs);

                        for (int i = reader.ReadInt32(); i > 0; i--) {
                            // The cover is read even when no album has that name, keeping the
                            // stream in step with the following entries.
                            Album album = collection.FindAlbum(reader.ReadString());
                            CoverData cover = ReadCover(reader);
                            if (album != null) album.CoverData = cover;
                        }

                        for (int i = reader.ReadInt32(); i > 0; i--) {
                            string name = reader.ReadString();
                            List<Song> playlist = new List<Song>();
                            for (int j = reader.ReadInt32(); j > 0; j--) {
                                Song song = collection.FindSong(reader.ReadString());
                                if (song != null) playlist.Add(song);
                            }

                            collection.AddPlaylist(name, playlist);
                        }
                    }

                    // Leftover bytes mean the file does not match this layout, so it is rejected
                    // as a whole.
                    if (reader.BaseStream.Position != reader.BaseStream.Length) {
                        throw new InvalidDataException("Unexpected data at the end");
                    }

                    return library;
                }
            } catch (Exception e) {
                Logger.Error("Failed to read \"{}\"", file);
                Logger.Error(e);
                return null;
            }
        }

        /// <summary>
        /// The field order here must match the argument order of ReadSong exactly.
        /// </summary>
        private static void WriteSong(BinaryWriter writer, SongData song) {
            writer.Write(song.Path);
            writer.Write(song.Size.HasValue);
            if (song.Size.HasValue) writer.Write(song.Size.Value);
            // ToBinary keeps the DateTimeKind, which FromBinary restores on read.
            writer.Write(song.Timestamp.ToBinary());
            writer.Write(song.Duration.Ticks);
            WriteString(writer, song.Codec);
            WriteNumber(writer, song.Bitrate);
            WriteString(writer, song.Title);
            WriteStrings(writer, song.Artists);
            WriteStrings(writer, song.Genres);
            WriteString(writer, song.Album);
            WriteNumber(writer, song.Disc);
            WriteNumber(writer, song.Track);
        }

        private static SongData ReadSong(BinaryReader reader) {
            string path = reader.ReadString();
            long? size = reader.ReadBoolean() ? reader.ReadInt64() : (long?) null;
            // Arguments are evaluated left to right, so this reads the fields in the order
            // WriteSong wrote them.
            return new SongData(path, size, DateTime.FromBinary(reader.ReadInt64()),
                TimeSpan.FromTicks(reader.ReadInt64()), ReadString(reader), ReadNumber(reader), ReadString(reader),
                ReadStrings(reader), ReadStrings(reader), ReadString(reader), ReadNumber(reader), ReadNumber(reader));
        }

        /// <summary>
        /// The bitmap is stored as PNG bytes preceded by their length; a cover without a bitmap
        /// writes only a false flag.
        /// </summary>
        private static void WriteCover(BinaryWriter writer, CoverData cover) {
            WriteString(writer, cover.Path);
            writer.Write(cover.Timestamp.ToBinary());
            writer.Write(cover.DpiX);
            writer.Write(cover.DpiY);
            writer.Write(cover.Bitmap != null);
            if (cover.Bitmap != null) {
                MemoryStream image = new MemoryStream();
                cover.Bitmap.Save(image, ImageFormat.Png);
                writer.Write((int) image.Length);
                writer.Write(image.ToArray());
            }
        }

        private static CoverData ReadCover(BinaryReader reader) {
            string path = ReadString(reader);
            DateTime timestamp = DateTime.FromBinary(reader.ReadInt64());
            float dpiX = reader.ReadSingle();
            float dpiY = reader.ReadSingle();
            Bitmap bitmap = null;
            if (reader.ReadBoolean()) {
                // The length prefix tells ReadBytes exactly how many bytes belong to the image.
                bitmap = new Bitmap(new MemoryStream(reader.ReadBytes(reader.ReadInt32())));
            }

            return new CoverData(path, timestamp, bitmap, dpiX, dpiY);
        }

        /// <summary>
        /// Flag then value, so a null string round-trips as null through ReadString.
        /// </summary>
        private static void WriteString(BinaryWriter writer, string value) {
            writer.Write(value != null);
            if (value != null) writer.Write(value);
        }

        private static string ReadString(BinaryReader reader) {
            return reader.ReadBoolean() ? reader.ReadString() : null;
        }

        private static void WriteNumber(BinaryWriter writer, int? value) {
            writer.Write(value.HasValue);
            if (value.HasValue) writer.Write(value.Value);
        }

        private static int? ReadNumber(BinaryReader reader) {
            return reader.ReadBoolean() ? reader.ReadInt32() : (int?) null;
        }

        /// <summary>
        /// Elements carry no presence flag, so a null element makes the string write throw.
        /// </summary>
        private static void WriteStrings(BinaryWriter writer, IEnumerable<string> values) {
            // Copied into a list first so the count is known before any element is written.
            List<string> list = new List<string>(values);
            writer.Write(list.Count);
            foreach (string value in list) writer.Write(value);
        }

        private static List<string> ReadStrings(BinaryReader reader) {
            List<string> values = new List<string>();
            for (int i = reader.ReadInt32(); i > 0; i--) values.Add(reader.ReadString());
            return values;
        }
    }
}
