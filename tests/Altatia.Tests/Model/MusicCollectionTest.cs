/*
 * Songs builds SongData with a fixed size, duration and format under one temporary root and loads
 * it into a fresh collection. The tests check how songs are grouped into albums, discs, artists
 * and genres, and which events fire. Update adds new paths and rewrites known ones, which can move
 * a song between albums. Delete removes songs by path and drops albums left empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Altatia.Model;
using Xunit;

namespace Altatia.Tests.Model
{
    internal static class Songs
    {
        internal static readonly string Root = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "music");

        /// <summary>
        /// Only the fields under test vary; the path is joined to Root, so lookups must use the
        /// same joined path.
        /// </summary>
        internal static SongData Data(string file, string title, string artist, string genre, string album, int? disc = null, int? track = null)
        {
            return new SongData(System.IO.Path.Combine(Root, file), 1000, new DateTime(2020, 1, 1), TimeSpan.FromMinutes(3), "MP3", 128,
                title, new[] { artist }, new[] { genre }, album, disc, track);
        }

        internal static MusicCollection Collection(params SongData[] songs)
        {
            // Each call builds a new Library, so collections from separate tests share only the
            // root path.
            var collection = new Library().ReplaceMusicCollection(Root);
            collection.Update(songs);
            return collection;
        }
    }

    public class MusicCollectionTest
    {
        [Fact]
        public void GroupsSongsIntoAlbumsDiscsArtistsAndGenres()
        {
            var collection = new Library().ReplaceMusicCollection(Songs.Root);
            ICollection<Album> addedAlbums = null;
            ICollection<Song> addedSongs = null;
            collection.Added += (albums, songs) => { addedAlbums = albums; addedSongs = songs; };

            collection.Update(new[]
            {
                Songs.Data("First/CD2/1.mp3", "Three", "Bob", "Rock", "First", 2, 1),
                Songs.Data("First/CD1/2.mp3", "One", "Alice", "Rock", "First", 1, 2),
                Songs.Data("First/CD1/1.mp3", "Two", "Alice", "Rock", "First", 1, 1),
                Songs.Data("First/CD2/2.mp3", "Four", "Alice", "Rock", "First", 2, 2),
                Songs.Data("Second/1.mp3", "Solo", "Carol", "Jazz", "Second"),
                Songs.Data("loose.mp3", "Loose", "Dave", "Pop", null),
            });

            // Six songs but two albums: the song with no album name is kept yet forms no album.
            Assert.Equal(2, addedAlbums.Count);
            Assert.Equal(6, addedSongs.Count);
            Album first = collection.FindAlbum("First");
            // Discs are ordered by number although a CD2 file is listed first, and songs within a
            // disc follow their track numbers, so track 1 Two comes before track 2 One.
            Assert.Equal(new int?[] { 1, 2 }, first.Discs.Select(disc => disc.Number));
            Assert.Equal(new[] { "Two", "One" }, first.Discs[0].Songs.Select(song => song.Title));
            Assert.Equal(new[] { "Three", "Four" }, first.Discs[1].Songs.Select(song => song.Title));
            // Artists holds a single name even though disc 2 has a song by a second artist.
            Assert.Equal(new[] { "Alice" }, first.Artists);
            Assert.Equal(new[] { "Rock" }, first.Genres);
            // CommonPath is the First folder that holds both CD1 and CD2.
            Assert.Equal(System.IO.Path.Combine(Songs.Root, "First"), first.CommonPath);
            Assert.Equal(new[] { "Jazz" }, collection.FindAlbum("Second").Genres);
            Assert.Null(collection.FindSong(System.IO.Path.Combine(Songs.Root, "loose.mp3")).Album);
            Assert.Equal(6, collection.Songs.Count);
        }

        [Fact]
        public void FollowsUpdatesAndDeletions()
        {
            var collection = Songs.Collection(
                Songs.Data("a1.mp3", "A1", "Alice", "Rock", "A"),
                Songs.Data("a2.mp3", "A2", "Alice", "Rock", "A"),
                Songs.Data("b1.mp3", "B1", "Bob", "Jazz", "B"));
            var updated = new List<Album>();
            var deleted = new List<Album>();
            var deletedSongs = new List<Song>();
            collection.Updated += (albums, songs) => updated.AddRange(albums);
            collection.Deleted += (albums, songs) => { deleted.AddRange(albums); deletedSongs.AddRange(songs); };
            Album a = collection.FindAlbum("A"), b = collection.FindAlbum("B");

            // Changing a2's album, artist and genre moves it from A to B after B1. Updated then
            // reports both the album it left and the one it joined.
            collection.Update(new[] { Songs.Data("a2.mp3", "A2", "Bob", "Blues", "B") });

            Assert.Equal(new[] { "A1" }, a.Songs.Select(song => song.Title));
            Assert.Equal(new[] { "B1", "A2" }, b.Songs.Select(song => song.Title));
            Assert.Contains("Blues", b.Genres);
            Assert.Equal(new[] { a, b }, updated.OrderBy(album => album.Name));

            updated.Clear();
            // Deleting A's last song removes album A: Deleted reports it together with the song,
            // and Updated is not raised.
            collection.Delete(new[] { System.IO.Path.Combine(Songs.Root, "a1.mp3") });

            Assert.Equal(new[] { a }, deleted);
            Assert.Equal("A1", deletedSongs.Single().Title);
            Assert.Empty(updated);
            Assert.Null(collection.FindAlbum("A"));
            Assert.Equal(new[] { b }, collection.Albums);
            Assert.Equal(2, collection.Songs.Count);
        }
    }
}
