using Altatia.Frontend.Util;
using Xunit;

namespace Altatia.Tests.Frontend
{
    public class FormatterTest
    {
        [Fact]
        public void CombinesNamesWithCommasAndAnAmpersand()
        {
            Assert.Equal(string.Empty, Formatter.Combine(new string[0]));
            Assert.Equal("Alice", Formatter.Combine(new[] { "Alice" }));
            Assert.Equal("Alice & Bob", Formatter.Combine(new[] { "Alice", "Bob" }));
            Assert.Equal("Alice, Bob & Carol", Formatter.Combine(new[] { "Alice", "Bob", "Carol" }));
        }
    }
}
