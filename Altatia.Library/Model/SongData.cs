/*
 * Immutable snapshot of one audio file's tags and properties, identified by its path.
 * MusicCollection creates or updates a Song from it, and Song uses the album name, disc number and
 * track to place itself. The artist and genre lists are wrapped in read-only views rather than
 * copied. The caller's lists must therefore not be null, and later changes to them show through.
 */
using System;
using System.Collections.Generic;

namespace Altatia.Model
{
    public sealed class SongData
    {
        private readonly string path;
        private readonly long? size;
        private readonly DateTime timestamp;
        private readonly TimeSpan duration;
        private readonly string codec;
        private readonly int? bitrate;
        private readonly string title;
        private readonly IList<string> artists;
        private readonly IList<string> genres;
        /// <summary>
        /// Null means the song belongs to no album; otherwise the name is matched exactly against
        /// existing album names.
        /// </summary>
        private readonly string album;
        /// <summary>
        /// Null places the song on an unnumbered disc of its album.
        /// </summary>
        private readonly int? disc;
        /// <summary>
        /// A null track sorts after all numbered tracks on its disc.
        /// </summary>
        private readonly int? track;

        public SongData(string path, long? size, DateTime timestamp, TimeSpan duration, string codec, int? bitrate, string title, IList<string> artists, IList<string> genres, string album, int? disc, int? track)
        {
            this.path = path;
            this.size = size;
            this.timestamp = timestamp;
            this.duration = duration;
            this.codec = codec;
            this.bitrate = bitrate;
            this.title = title;
            this.artists = new System.Collections.ObjectModel.ReadOnlyCollection<string>(artists);
            this.genres = new System.Collections.ObjectModel.ReadOnlyCollection<string>(genres);
            this.album = album;
            this.disc = disc;
            this.track = track;
        }

        public string Path
        {
            get { return path; }
        }

        public long? Size
        {
            get { return size; }
        }

        public DateTime Timestamp
        {
            get { return timestamp; }
        }

        public TimeSpan Duration
        {
            get { return duration; }
        }

        public string Codec
        {
            get { return codec; }
        }

        public int? Bitrate
        {
            get { return bitrate; }
        }

        public string Title
        {
            get { return title; }
        }

        public IList<string> Artists
        {
            get { return artists; }
        }

        public IList<string> Genres
        {
            get { return genres; }
        }

        public string Album
        {
            get { return album; }
        }

        public int? Disc
        {
            get { return disc; }
        }

        public int? Track
        {
            get { return track; }
        }

        public override string ToString()
        {
            return path;
        }
    }
}
