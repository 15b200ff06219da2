/*
 * Checks that SongsChangesStorage records edits per song index and ignores values equal to what
 * the song already holds. A change fills its untouched fields from the song, and Undo brings back
 * the original values. Songs are sorted by path, so index 0 is 1.mp3 and index 1 is 2.mp3.
 */
using System.Linq;
using Altatia.Frontend.Editor;
using Altatia.Tests.Model;
using Xunit;

namespace Altatia.Tests.Frontend
{
    public class SongsChangesStorageTest
    {
        [Fact]
        public void KeepsOnlyRealChangesUntilUndone()
        {
            var songs = Songs.Collection(
                Songs.Data("1.mp3", "One", "Alice", "Rock", "A", 1, 1),
                Songs.Data("2.mp3", "Two", "Alice", "Rock", "A", 1, 2)).Songs.OrderBy(song => song.Path).ToList();
            var storage = new SongsChangesStorage(songs);

            storage.SetTitle(0, "Uno");
            storage.SetArtists(0, new[] { "Bob" });
            // Both values equal what song 1 already has, so song 1 counts as unchanged and yields
            // no entry in Changes.
            storage.SetArtists(1, new[] { "Alice" });
            storage.SetTrack(1, 2);

            Assert.True(storage.IsChanged(0));
            Assert.False(storage.IsChanged(1));
            var change = Assert.Single(storage.Changes);
            Assert.Equal(songs[0].Path, change.Path);
            Assert.Equal("Uno", change.Title);
            Assert.Equal(new[] { "Bob" }, change.Artists);
            Assert.Equal(new[] { "Rock" }, change.Genres);
            Assert.Equal("A", change.Album);
            Assert.Equal(1, change.Disc);
            Assert.Equal(1, change.Track);

            storage.Undo(0);

            Assert.Empty(storage.Changes);
            Assert.Equal("One", storage.GetTitle(0));
        }
    }
}
