using Xunit;

namespace PELRIMEX.Tests.Collections
{
    public class SmokeTests
    {
        [Fact]
        public void Runs() { Assert.True(true); }
    }
}
