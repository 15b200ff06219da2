/*
 * Holds one disc of an album, keeping its songs sorted by track and tracking the deepest folder
 * shared by their files. Song adds itself through Add and leaves through Remove. An emptied disc
 * removes itself from its album unless the caller asks to keep it.
 */
using System;
using System.Collections.Generic;

namespace Altatia.Model
{
    public sealed class Disc
    {
        private readonly Album album;
        private readonly int? number;
        private readonly List<Song> songs;
        private string commonPath;

        internal Disc(Album album, int? number)
        {
            this.album = album;
            this.number = number;
            this.songs = new List<Song>();
        }

        public Album Album
        {
            get { return album; }
        }

        public int? Number
        {
            get { return number; }
        }

        public IList<Song> Songs
        {
            get { return songs.AsReadOnly(); }
        }

        public string CommonPath
        {
            get { return commonPath; }
        }

        public override string ToString()
        {
            return number != null ? "Disc " + number : "Unknown disc";
        }

        /// <summary>
        /// A song with a track goes before the first song that is untracked or has a higher track.
        /// Equal tracks therefore keep their arrival order, and untracked songs stay at the end.
        /// Example: tracks [1, 3, null] plus 2 give [1, 2, 3, null]. The common path is recomputed
        /// unless the new song sits directly in the current common folder.
        /// </summary>
        internal void Add(Song song)
        {
            bool inserted = false;
            if (song.Track != null)
            {
                for (int i = 0; i < songs.Count; i++)
                {
                    if (songs[i].Track == null || song.Track < songs[i].Track)
                    {
                        songs.Insert(i, song);
                        inserted = true;
                        break;
                    }
                }
            }
            if (!inserted)
                songs.Add(song);

            if (commonPath == null || !string.Equals(commonPath, Paths.GetParentPath(song.Path), StringComparison.Ordinal))
                UpdateCommonPath();
        }

        /// <summary>
        /// keepAlbum leaves an empty disc attached to its album; Song uses this when a song moves
        /// within the same album.
        /// </summary>
        internal void Remove(Song song, bool keepAlbum)
        {
            songs.Remove(song);
            if (songs.Count > 0)
                UpdateCommonPath();
            if (songs.Count == 0 && keepAlbum == false)
            {
                album.Remove(this);
            }
        }

        private void UpdateCommonPath()
        {
            commonPath = Paths.GetCommonPath(songs, song => Paths.GetParentPath(song.Path));
        }
    }
}
