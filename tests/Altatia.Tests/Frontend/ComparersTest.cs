/*
 * Checks the orders in Comparers on six songs that differ only in title, artist, album, disc,
 * track and duration. The set includes missing disc, track and album. Each order is shown by the
 * resulting sequence of titles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Altatia.Frontend.Util;
using Altatia.Model;
using Altatia.Tests.Model;
using Xunit;

namespace Altatia.Tests.Frontend
{
    /// <summary>The orders of the tracks view: by album when no column is sorted, else by the clicked column.</summary>
    public class ComparersTest
    {
        /// <summary>
        /// Size, date, format and bitrate are the same for every song, so they cannot decide an
        /// order.
        /// </summary>
        private static SongData Data(string file, string title, string artist, string album, int? disc, int? track, int seconds)
        {
            return new SongData(System.IO.Path.Combine(Songs.Root, file), 1000, new DateTime(2020, 1, 1), TimeSpan.FromSeconds(seconds), "MP3", 128,
                title, new[] { artist }, new[] { "Rock" }, album, disc, track);
        }

        private static readonly IList<Song> songs = Songs.Collection(
            Data("b/2.mp3", "Zeta", "Alice", "B", 1, 2, 200),
            Data("b/1.mp3", "Omega", "Alice", "B", 1, 1, 100),
            Data("b/3.mp3", "Alpha", "Alice", "B", 2, 1, 300),
            Data("b/4.mp3", "Gamma", "Alice", "B", 2, null, 250),
            Data("a/1.mp3", "Mid", "Bob", "A", null, null, 150),
            Data("loose.mp3", "Loose", "Carol", null, null, null, 50)).Songs.ToList();

        /// <summary>
        /// Sorts a copy, so the shared static list keeps its order for the other tests.
        /// </summary>
        private static string[] Sort(IComparer<Song> comparer)
        {
            var sorted = new List<Song>(songs);
            sorted.Sort(comparer);
            return sorted.Select(song => song.Title).ToArray();
        }

        [Fact]
        public void DefaultOrderIsAlbumThenDiscThenTrackWithMissingValuesLast()
        {
            // Album A (Mid) comes first. Album B follows as disc 1 track 1 Omega, disc 1 track 2
            // Zeta, disc 2 track 1 Alpha, then Gamma, whose track is missing. Loose, with no
            // album, is last.
            Assert.Equal(new[] { "Mid", "Omega", "Zeta", "Alpha", "Gamma", "Loose" }, Sort(Comparers.AlbumThenSong));
        }

        [Fact]
        public void ColumnOrdersSortByTitleArtistAndDurationAndReverse()
        {
            Assert.Equal(new[] { "Alpha", "Gamma", "Loose", "Mid", "Omega", "Zeta" }, Sort(Comparers.AlphabeticalSongs));
            Assert.Equal(new[] { "Zeta", "Omega", "Mid", "Loose", "Gamma", "Alpha" }, Sort(Comparers.Reverse(Comparers.AlphabeticalSongs)));
            // Alice's four songs come in album order, then Bob's Mid, then Carol's Loose.
            Assert.Equal(new[] { "Omega", "Zeta", "Alpha", "Gamma", "Mid", "Loose" }, Sort(Comparers.ArtistThenAlbumThenSong));
            // Durations 50, 100, 150, 200, 250 and 300 seconds give Loose, Omega, Mid, Zeta,
            // Gamma, Alpha.
            Assert.Equal(new[] { "Loose", "Omega", "Mid", "Zeta", "Gamma", "Alpha" }, Sort(Comparers.DurationThenSong));
        }
    }
}
