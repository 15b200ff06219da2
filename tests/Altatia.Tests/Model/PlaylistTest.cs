/*
 * Checks that each playlist operation on a collection raises PlaylistsChanged once, and that songs
 * deleted from the collection also leave its playlists.
 */
using System.Linq;
using Altatia.Model;
using Xunit;

namespace Altatia.Tests.Model
{
    public class PlaylistTest
    {
        [Fact]
        public void PlaylistsAreAddedRenamedChangedAndDeleted()
        {
            var collection = Songs.Collection(
                Songs.Data("1.mp3", "One", "Alice", "Rock", "A"),
                Songs.Data("2.mp3", "Two", "Alice", "Rock", "A"),
                Songs.Data("3.mp3", "Three", "Bob", "Jazz", null));
            var songs = collection.Songs.OrderBy(song => song.Path).ToList();
            int changes = 0;
            collection.PlaylistsChanged += () => changes++;

            // Five events come from add, the first rename, Add, Replace and delete; the second,
            // identical rename raises nothing.
            collection.AddPlaylist(string.Empty, songs.Take(2));
            Playlist playlist = collection.Playlists.Single();
            playlist.Name = "Mix";
            playlist.Name = "Mix";
            playlist.Add(new[] { songs[2] });
            Assert.Equal(new[] { "One", "Two", "Three" }, playlist.Songs.Select(song => song.Title));
            // Replace takes the new songs in the given order, dropping the old list and its order.
            playlist.Replace(new[] { songs[2], songs[0] });
            Assert.Equal(new[] { "Three", "One" }, playlist.Songs.Select(song => song.Title));
            collection.DeletePlaylist(playlist);

            Assert.Empty(collection.Playlists);
            Assert.Equal(5, changes);
        }

        [Fact]
        public void DeletedSongsLeaveThePlaylists()
        {
            var collection = Songs.Collection(
                Songs.Data("1.mp3", "One", "Alice", "Rock", "A"),
                Songs.Data("2.mp3", "Two", "Alice", "Rock", "A"));
            collection.AddPlaylist("Mix", collection.Songs);
            int changes = 0;
            // Subscribed after the playlist exists, so only the deletion is counted: one event for
            // taking the song out of the playlist.
            collection.PlaylistsChanged += () => changes++;

            collection.Delete(new[] { collection.FindSong(System.IO.Path.Combine(Songs.Root, "1.mp3")).Path });

            Assert.Equal("Two", collection.Playlists.Single().Songs.Single().Title);
            Assert.Equal(1, changes);
        }
    }
}
