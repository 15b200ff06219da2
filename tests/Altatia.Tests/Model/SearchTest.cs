/*
 * Checks collection search. Each query word must begin some word of the item or of a related field
 * such as artist or genre, in any order, ignoring case and accents. The index follows updates and
 * deletions of songs.
 */
using System.Linq;
using Altatia.Model;
using Xunit;

namespace Altatia.Tests.Model
{
    public class SearchTest
    {
        [Fact]
        public void FindsSongsAndAlbumsByWordPrefixes()
        {
            var collection = Songs.Collection(
                Songs.Data("1.mp3", "Hello World", "Alice", "Rock", "Greatest Hits"),
                Songs.Data("2.mp3", "Goodbye", "Bob", "Jazz", "Other"));

            Assert.Equal("Hello World", collection.SearchSongs("wor hel").Single().Title);
            Assert.Equal("Greatest Hits", collection.SearchAlbums("hi gre").Single().Name);
            // The query matches the album through its song's genre, not through the album name.
            Assert.Equal("Other", collection.SearchAlbums("jaz").Single().Name);
            Assert.Equal("Goodbye", collection.SearchSongs("bob").Single().Title);
            // Words matched in two different songs never combine into one hit, and orld fails
            // because it begins no word.
            Assert.Empty(collection.SearchSongs("hello bob"));
            Assert.Empty(collection.SearchSongs("orld"));
        }

        [Fact]
        public void IgnoresCaseAndAccentsAndFollowsChanges()
        {
            var collection = Songs.Collection(Songs.Data("1.mp3", "Café Crème", "Beyoncé", "Pop", "Été"));

            Assert.Single(collection.SearchSongs("CAFE creme"));
            Assert.Single(collection.SearchAlbums("ete BEYONC"));
            // An empty query finds nothing rather than everything.
            Assert.Empty(collection.SearchSongs(""));

            // Updating the same path replaces its indexed words, so the old title no longer
            // matches.
            collection.Update(new[] { Songs.Data("1.mp3", "Tea", "Beyoncé", "Pop", "Été") });
            Assert.Empty(collection.SearchSongs("cafe"));
            Assert.Single(collection.SearchSongs("tea"));

            collection.Delete(new[] { collection.Songs.Single().Path });
            Assert.Empty(collection.SearchSongs("tea"));
            Assert.Empty(collection.SearchAlbums("ete"));
        }
    }
}
