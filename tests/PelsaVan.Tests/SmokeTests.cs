namespace PelsaVan.Tests
{
    using System.Collections.Generic;
    using PelsaVan.Reflection;
    using Xunit;
    using Assert = Xunit.Assert;

    public class SmokeTests
    {
        [Fact]
        public void LibraryRunsUnderTheTestHost()
        {
            Assert.Equal("Dictionary<string,List<int>>", typeof(Dictionary<string, List<int>>).ToTypeString());
            var info = OperationInfo<int>.Info;
            Assert.NotNull(info);
        }
    }
}
