/*
 * Checks the texts read from the shipped English file. A key is looked up in its own section, then
 * in General, and otherwise the key itself is shown. Format picks plural forms and fills
 * placeholders with strings, integers, decimals and durations.
 */
using Altatia.Commons;
using Altatia.Frontend;
using Xunit;

namespace Altatia.Tests.Frontend
{
    /// <summary>
    /// The lookup rules of <see cref="Language"/> on the shipped Languages/en.ini.
    /// </summary>
    [Collection("Language")]
    public class LanguageTest
    {
        /// <summary>
        /// xUnit builds the class for each test, so every test starts from English. This clears
        /// whatever a test in the same collection set before.
        /// </summary>
        public LanguageTest()
        {
            Language.Update("en");
        }

        [Fact]
        public void ShippedFileIsFoundAndRead()
        {
            Assert.Equal("en", Language.Locale);
            Assert.Contains("en", Language.AvailableLocales);
            Assert.Equal("Albums", new Language("Navigation")["Albums"]);
        }

        [Fact]
        public void SectionKeyComesFromItsSectionElseFromGeneral()
        {
            // Media and Editor each have their own Title text, so the same key reads "Title" in
            // one and "Title:" in the other.
            Assert.Equal("Title", new Language("Media")["Title"]);
            Assert.Equal("Title:", new Language("Editor")["Title"]);
            // Navigation has no Error of its own and gets General's text; a Language with no
            // section reads General too.
            Assert.Equal("Error", new Language("Navigation")["Error"]);
            Assert.Equal("Error", new Language()["Error"]);
        }

        [Fact]
        public void MissingKeyShowsTheKey()
        {
            // A missing key comes back unchanged, so a gap in the file shows up on screen without
            // an exception.
            Assert.Equal("NoSuchKey", new Language("Media")["NoSuchKey"]);
            Assert.Equal("SearchResults", new Language("Player")["SearchResults"]);
        }

        [Fact]
        public void PluralWithTwoForms()
        {
            var language = new Language("Media");

            // 1 takes the singular form; 2 and 5 take the plural.
            Assert.Equal("1 album", language.Format("CountAlbums", 1));
            Assert.Equal("2 albums", language.Format("CountAlbums", 2));
            Assert.Equal("5 albums", language.Format("CountAlbums", 5));
            // The count is formatted with a thousands separator: 1234 becomes "1,234".
            Assert.Equal("1,234 songs", language.Format("CountTitles", 1234));
        }

        [Fact]
        public void PlaceholdersTakeTheArguments()
        {
            var player = new Language("Player");
            var editor = new Language("Editor");

            Assert.Equal("a.mp3 and b.mp3 could not be found.", player.Format("MissingTwoFiles", "a.mp3", "b.mp3"));
            Assert.Equal("a.mp3 and 1 other file could not be played.", player.Format("FailedMultipleFiles", "a.mp3", 1));
            Assert.Equal("a.mp3 and 5 other files could not be played.", player.Format("FailedMultipleFiles", "a.mp3", 5));
            Assert.Equal("128 to 320 kbit/s", editor.Format("KbitsRange", 128, 320));
            Assert.Equal("1.5 KB", editor.Format("KB", 1.5));
            // A Duration of 3 and 5 renders as minutes and two-digit seconds, like
            // Formatter.Format.
            Assert.Equal("3:05 min", editor.Format("Minutes", new Duration(3, 5)));
        }
    }
}
