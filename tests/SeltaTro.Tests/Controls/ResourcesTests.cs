using Xunit;

namespace SeltaTro.Tests.Controls
{
    public class ResourcesTests
    {
        [Fact]
        public void EachGetGivesAFreshImage()
        {
            var first = Aurora.Properties.Resources.gear;
            var second = Aurora.Properties.Resources.gear;
            Assert.NotSame(first, second);
            // ButtonBar disposes the image it gets on every paint; the next get must still work.
            first.Dispose();
            Assert.True(second.Width > 0);
            Assert.True(Aurora.Properties.Resources.gear.Width > 0);
        }
    }
}
