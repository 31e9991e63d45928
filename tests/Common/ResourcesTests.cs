using PELRIMEX.Common.Interface.Properties;
using Xunit;

namespace PELRIMEX.Tests.Common
{
    public class ResourcesTests
    {
        [Fact]
        public void DesignerFindsTheEmbeddedStringsAndImages()
        {
            Assert.Equal("3/7", string.Format(Resources.msgProgressStep, 3, 7));
            Assert.Equal(1, Resources.Wait.Width);
        }
    }
}
