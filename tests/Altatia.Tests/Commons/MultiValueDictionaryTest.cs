/*
 * Checks the two dictionaries in both directions: from key to values and from value back to keys.
 * Inserts, duplicates, lookups of absent keys, removal of one value under every key, and counts
 * are all covered.
 */
using System.Collections.Generic;
using System.Linq;
using Altatia.Commons.Collections;
using Xunit;

namespace Altatia.Tests.Commons
{
    public class MultiValueDictionaryTest
    {
        [Fact]
        public void MapsBothWaysAndSortsValues()
        {
            var dictionary = new SortedMultiValueDictionary<string, int>(Comparer<int>.Default);
            dictionary.Insert("Rock", 2);
            dictionary.Insert("Rock", 1);
            // A duplicate pair is stored once, so "Rock" still yields [1, 2].
            dictionary.Insert("Rock", 1);
            dictionary.Insert("Pop", 1);

            Assert.Equal(new[] { 1, 2 }, dictionary["Rock"]);
            // The keys of one value come back in no asserted order, hence the OrderBy.
            Assert.Equal(new[] { "Pop", "Rock" }, dictionary[1].OrderBy(key => key));
            Assert.Equal(2, dictionary.Count);
            // Counts distinct values over both keys: Rock {1, 2} and Pop {1} give {1, 2}, which is
            // 2 and not 3.
            Assert.Equal(2, dictionary.CountValues(new[] { "Rock", "Pop" }));
            Assert.Empty(dictionary["Jazz"]);
        }

        [Fact]
        public void RemovesAValueUnderEveryKeyAndDropsEmptiedKeys()
        {
            var dictionary = new HashMultiValueDictionary<string, int>();
            dictionary.Insert("Rock", 1);
            dictionary.Insert("Pop", 1);
            dictionary.Insert("Pop", 2);

            // Removes 1 from both Rock and Pop. Rock is left empty and is dropped, and the second
            // call finds 1 nowhere and returns false.
            Assert.True(dictionary.Remove(1));
            Assert.False(dictionary.Remove(1));

            Assert.False(dictionary.Contains("Rock"));
            Assert.Equal(0, dictionary.CountValues("Rock"));
            Assert.Equal(new[] { 2 }, dictionary["Pop"]);
            Assert.Equal(new[] { 2 }, dictionary.Values);
        }
    }
}
