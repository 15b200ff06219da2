/*
 * Wraps the latest SongData read for one file and links the song into the album and disc named by
 * that data. A song without an album name has no disc and no album. Update swaps in the new data,
 * and moves the song between discs only when the album, disc number or track changes, since those
 * decide where it sits.
 */
using System;
using System.Collections.Generic;

namespace Altatia.Model
{
    public sealed class Song
    {
        private Disc disc;
        private SongData data;

        internal Song(MusicCollection collection, SongData data)
        {
            this.data = data;
            if (data.Album != null)
            {
                disc = collection.GetOrCreateAlbum(data.Album).GetOrCreateDisc(data.Disc);
                disc.Add(this);
            }
        }

        public SongData Data
        {
            get { return data; }
        }

        public string Path
        {
            get { return data.Path; }
        }

        public long? Size
        {
            get { return data.Size; }
        }

        public DateTime Timestamp
        {
            get { return data.Timestamp; }
        }

        public TimeSpan Duration
        {
            get { return data.Duration; }
        }

        public string Codec
        {
            get { return data.Codec; }
        }

        public int? Bitrate
        {
            get { return data.Bitrate; }
        }

        public string Title
        {
            get { return data.Title; }
        }

        public IList<string> Artists
        {
            get { return data.Artists; }
        }

        public IList<string> Genres
        {
            get { return data.Genres; }
        }

        public Album Album
        {
            get { return disc?.Album; }
        }

        public Disc Disc
        {
            get { return disc; }
        }

        public int? Track
        {
            get { return data.Track; }
        }

        public override string ToString()
        {
            return data.Title;
        }

        /// <summary>
        /// A move first removes the song from its old disc. When the album name is unchanged, that
        /// disc is kept even if it empties, so the album is not deleted while the song is re-added
        /// to it. Re-adding after a track change puts the song back in sorted place. Example: on a
        /// disc with tracks 1, 3 and 5, changing 5 to 2 removes it and reinserts it, giving 1, 2,
        /// 3.
        /// </summary>
        internal void Update(MusicCollection collection, SongData data)
        {
            if (data.Album != this.data.Album || data.Disc != this.data.Disc || data.Track != this.data.Track)
            {
                disc?.Remove(this, data.Album == this.data.Album);
                this.data = data;
                if (data.Album != null)
                {
                    disc = collection.GetOrCreateAlbum(data.Album).GetOrCreateDisc(data.Disc);
                    disc.Add(this);
                }
                else
                {
                    disc = null;
                }
            }
            else
            {
                this.data = data;
            }
        }
    }
}
