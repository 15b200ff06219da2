/*
 * Named, ordered list of songs owned by a MusicCollection; the same song may appear more than
 * once. Name changes and additions raise the collection's PlaylistsChanged. Remove stays silent
 * because the collection calls it for deleted songs and raises the event once for all playlists.
 */
using System.Collections;
using System.Collections.Generic;

namespace Altatia.Model
{
    public sealed class Playlist
    {
        private readonly MusicCollection collection;
        private readonly List<Song> songs;
        private string name;

        internal Playlist(MusicCollection collection, string name, IEnumerable<Song> songs)
        {
            this.collection = collection;
            this.songs = new List<Song>(songs);
            this.name = name;
        }

        public string Name
        {
            get { return name; }
            set
            {
                if (name != value)
                {
                    name = value;
                    collection.FirePlaylistsChanged();
                }
            }
        }

        public IList<Song> Songs
        {
            get { return songs.AsReadOnly(); }
        }

        /// <summary>
        /// Replace goes through here, so clearing and refilling raises a single event.
        /// </summary>
        public void Add(IEnumerable<Song> songs)
        {
            this.songs.AddRange(songs);
            collection.FirePlaylistsChanged();
        }

        public void Replace(IEnumerable<Song> songs)
        {
            this.songs.Clear();
            this.Add(songs);
        }

        /// <summary>
        /// Drops the first matching entry for each song given; the result tells the caller whether
        /// anything changed.
        /// </summary>
        internal bool Remove(IEnumerable<Song> songs)
        {
            bool ret = false;
            foreach (Song song in songs)
                ret |= this.songs.Remove(song);
            return ret;
        }
    }
}
