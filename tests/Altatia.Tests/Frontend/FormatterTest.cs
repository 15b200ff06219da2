/*
 * Checks how Formatter joins names and how it writes durations.
 */
using System;
using Altatia.Frontend;
using Altatia.Frontend.Util;
using Xunit;

namespace Altatia.Tests.Frontend
{
    [Collection("Language")]
    public class FormatterTest
    {
        [Fact]
        public void CombinesNamesWithCommasAndAnAmpersand()
        {
            Assert.Equal(string.Empty, Formatter.Combine(new string[0]));
            Assert.Equal("Alice", Formatter.Combine(new[] { "Alice" }));
            // The last two names are joined by " & " and all earlier ones by ", ". No names give
            // an empty string.
            Assert.Equal("Alice & Bob", Formatter.Combine(new[] { "Alice", "Bob" }));
            Assert.Equal("Alice, Bob & Carol", Formatter.Combine(new[] { "Alice", "Bob", "Carol" }));
        }

        [Fact]
        public void FormatsDurationsAsMinutesAndTwoDigitSeconds()
        {
            // Language holds the culture as static state, so it is set before formatting.
            Language.Update("en");

            Assert.Equal("3:05", Formatter.Format(TimeSpan.FromSeconds(185)));
            // Minutes do not carry into hours: 61 minutes is 61:00, and 185 s is 3 min 5 s, so
            // 3:05.
            Assert.Equal("61:00", Formatter.Format(TimeSpan.FromMinutes(61)));
        }
    }
}
