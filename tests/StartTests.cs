using Xunit;

namespace MinatoMod.Tests
{
    public class StartTests
    {
        [Fact]
        public void Placeholder() => Assert.True(true);
    }
}
