/*
 * Indexes songs by file path and albums by name, builds albums and discs as songs arrive, and
 * keeps prefix search indexes over both. Changes are batched: InternalUpdate, InternalDelete and
 * the album callbacks only record songs and albums in pending sets. FireEvents then refreshes
 * album summaries, rewrites the search entries and raises Added, Updated and Deleted in that
 * order. The public Update and Delete methods process a whole batch and fire once. Internal
 * callers must call FireEvents themselves, or their changes stay unannounced and unindexed.
 * Playlists are held here and lose deleted songs when deletions are fired.
 */
using System;
using System.Collections.Generic;
using Altatia.Model.Search;

namespace Altatia.Model
{
    public sealed class MusicCollection
    {
        private readonly string path;
        /// <summary>
        /// Keyed by album name, so all songs naming the same album share one Album.
        /// </summary>
        private readonly IDictionary<string, Album> albums;
        /// <summary>
        /// Keyed by file path; the path is what identifies a song.
        /// </summary>
        private readonly IDictionary<string, Song> songs;
        private readonly SearchIndex<Album> albumIndex;
        private readonly SearchIndex<Song> songIndex;
        private readonly List<Playlist> playlists;

        /// <summary>
        /// Changes pending since the last FireEvents. The added and updated album sets, and the
        /// updated song set, are hash sets, so an item touched many times is reported once. After
        /// firing, each set is replaced with a new instance, so a collection already passed to a
        /// listener is not emptied afterwards.
        /// </summary>
        private ICollection<Song> addedSongs;
        private ICollection<Song> updatedSongs;
        private ICollection<Song> deletedSongs;
        private ICollection<Album> addedAlbums;
        private ICollection<Album> updatedAlbums;
        private ICollection<Album> deletedAlbums;

        internal MusicCollection(string path)
        {
            this.path = path;
            this.albums = new Dictionary<string, Album>();
            this.songs = new Dictionary<string, Song>();
            this.albumIndex = new SearchIndex<Album>();
            this.songIndex = new SearchIndex<Song>();
            this.playlists = new List<Playlist>();
            this.addedSongs = new List<Song>();
            this.updatedSongs = new HashSet<Song>();
            this.deletedSongs = new List<Song>();
            this.addedAlbums = new HashSet<Album>();
            this.updatedAlbums = new HashSet<Album>();
            this.deletedAlbums = new List<Album>();
        }

        public event Action<ICollection<Album>, ICollection<Song>> Added;
        public event Action<ICollection<Album>, ICollection<Song>> Updated;
        public event Action<ICollection<Album>, ICollection<Song>> Deleted;
        public event Action PlaylistsChanged;

        public string Path
        {
            get { return path; }
        }

        public ICollection<Album> Albums
        {
            get { return albums.Values; }
        }

        public ICollection<Song> Songs
        {
            get { return songs.Values; }
        }

        public ICollection<Playlist> Playlists
        {
            get { return playlists.AsReadOnly(); }
        }

        public bool IsEmpty
        {
            get { return songs.Count == 0; }
        }

        public Song FindSong(string path)
        {
            Song song;
            return songs.TryGetValue(path, out song) ? song : null;
        }

        public bool ContainsSong(string path)
        {
            return songs.ContainsKey(path);
        }

        public ICollection<Song> SearchSongs(string query)
        {
            return songIndex.Find(query);
        }

        public Album FindAlbum(string name)
        {
            Album album;
            return albums.TryGetValue(name, out album) ? album : null;
        }

        public bool ContainsAlbum(string name)
        {
            return albums.ContainsKey(name);
        }

        public ICollection<Album> SearchAlbums(string query)
        {
            return albumIndex.Find(query);
        }

        public void Update(ICollection<SongData> songs)
        {
            foreach (SongData song in songs)
                InternalUpdate(song);
            FireEvents();
        }

        public void Delete(ICollection<string> files)
        {
            foreach (string file in files)
                InternalDelete(file);
            FireEvents();
        }

        public void AddPlaylist(string name, IEnumerable<Song> songs)
        {
            playlists.Add(new Playlist(this, name, songs));
            FirePlaylistsChanged();
        }

        public void DeletePlaylist(Playlist playlist)
        {
            if (playlists.Remove(playlist))
                FirePlaylistsChanged();
        }

        /// <summary>
        /// For an existing song, its album is marked both before and after the change. The song may
        /// move between albums, and both albums need their summaries redone. Albums created in this
        /// batch are skipped because they are already in the added set and get refreshed there. A
        /// new path creates a Song, which attaches itself to its album and disc.
        /// </summary>
        internal void InternalUpdate(SongData songData)
        {
            if (songs.TryGetValue(songData.Path, out Song song))
            {
                if (song.Album != null && !addedAlbums.Contains(song.Album))
                    updatedAlbums.Add(song.Album);
                song.Update(this, songData);
                updatedSongs.Add(song);
                if (song.Album != null && !addedAlbums.Contains(song.Album))
                    updatedAlbums.Add(song.Album);
            }
            else
            {
                song = new Song(this, songData);
                songs[songData.Path] = song;
                addedSongs.Add(song);
                if (song.Album != null && !addedAlbums.Contains(song.Album))
                    updatedAlbums.Add(song.Album);
            }
        }

        /// <summary>
        /// The album is marked as updated before the disc removal. If that removal empties the
        /// album, Delete(Album) moves it from the updated set to the deleted set. Unknown paths are
        /// ignored.
        /// </summary>
        internal void InternalDelete(string path)
        {
            if (songs.TryGetValue(path, out Song song))
            {
                if (song.Album != null)
                    updatedAlbums.Add(song.Album);
                song.Disc?.Remove(song, false);
                songs.Remove(path);
                deletedSongs.Add(song);
            }
        }

        internal Album GetOrCreateAlbum(string name)
        {
            if (!albums.TryGetValue(name, out Album album))
            {
                album = new Album(this, name);
                albums[name] = album;
                addedAlbums.Add(album);
            }
            return album;
        }

        internal void Update(Album album)
        {
            updatedAlbums.Add(album);
        }

        /// <summary>
        /// Taking the album out of the updated set keeps FireEvents from re-indexing an album it is
        /// about to report as deleted.
        /// </summary>
        internal void Delete(Album album)
        {
            albums.Remove(album.Name);
            deletedAlbums.Add(album);
            updatedAlbums.Remove(album);
        }

        /// <summary>
        /// Added albums get their summaries computed before indexing, because Artists and Genres
        /// stay empty until Album.Update runs. Updated entries are removed from the index,
        /// recomputed and added again, so tokens from old values disappear. Deleted songs are also
        /// removed from every playlist. PlaylistsChanged is raised after Deleted, and only if some
        /// playlist actually lost a song.
        /// </summary>
        internal void FireEvents()
        {
            if (addedAlbums.Count > 0 || addedSongs.Count > 0)
            {
                foreach (Album album in addedAlbums)
                    album.Update();
                foreach (Album album in addedAlbums)
                {
                    albumIndex.Add(album, album.Artists);
                    albumIndex.Add(album, album.Genres);
                    albumIndex.Add(album, album.Name);
                }
                foreach (Song song in addedSongs)
                {
                    songIndex.Add(song, song.Artists);
                    songIndex.Add(song, song.Genres);
                    songIndex.Add(song, song.Title);
                }
                Added?.Invoke(addedAlbums, addedSongs);
                addedAlbums = new HashSet<Album>();
                addedSongs = new List<Song>();
            }
            if (updatedAlbums.Count > 0 || updatedSongs.Count > 0)
            {
                foreach (Album album in updatedAlbums)
                    albumIndex.Remove(album);
                foreach (Song song in updatedSongs)
                    songIndex.Remove(song);
                foreach (Album album in updatedAlbums)
                    album.Update();
                foreach (Album album in updatedAlbums)
                {
                    albumIndex.Add(album, album.Artists);
                    albumIndex.Add(album, album.Genres);
                    albumIndex.Add(album, album.Name);
                }
                foreach (Song song in updatedSongs)
                {
                    songIndex.Add(song, song.Artists);
                    songIndex.Add(song, song.Genres);
                    songIndex.Add(song, song.Title);
                }
                Updated?.Invoke(updatedAlbums, updatedSongs);
                updatedAlbums = new HashSet<Album>();
                updatedSongs = new HashSet<Song>();
            }
            if (deletedAlbums.Count > 0 || deletedSongs.Count > 0)
            {
                foreach (Album album in deletedAlbums)
                    albumIndex.Remove(album);
                foreach (Song song in deletedSongs)
                    songIndex.Remove(song);
                bool updatedPlaylists = false;
                foreach (Playlist playlist in playlists)
                    updatedPlaylists |= playlist.Remove(deletedSongs);
                Deleted?.Invoke(deletedAlbums, deletedSongs);
                deletedAlbums = new List<Album>();
                deletedSongs = new List<Song>();
                if (updatedPlaylists)
                    FirePlaylistsChanged();
            }
        }

        internal void FirePlaylistsChanged()
        {
            PlaylistsChanged?.Invoke();
        }
    }
}
