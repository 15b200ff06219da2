/*
 * Compares versions part by part as numbers, so 1.10 > 1.9 and 2.0 < 10.0, where string order
 * would give the opposite.
 */
using Altatia.Commons;
using Xunit;

namespace Altatia.Tests.Commons
{
    public class VersionTest
    {
        [Fact]
        public void ComparesPartByPart()
        {
            Assert.True(new Version("1.10") >= new Version("1.9"));
            Assert.False(new Version("1.10") < new Version("1.9"));
            Assert.True(new Version("1.2.3") < new Version("1.3"));
            // Missing parts compare as zero: 1.2 equals 1.2.0 and lies below 1.2.1.
            Assert.True(new Version("1.2") >= new Version("1.2.0"));
            Assert.False(new Version("1.2") < new Version("1.2.0"));
            Assert.True(new Version("1.2") < new Version("1.2.1"));
            Assert.False(new Version("2.0") >= new Version("10.0"));
        }
    }
}
