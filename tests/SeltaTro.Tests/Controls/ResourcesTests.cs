using SeltaTro.Forms;
using SeltaTro.Serial;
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

        [Fact]
        public void DesignerResourcesLoad()
        {
            // ComponentResourceManager throws from InitializeComponent when a type's resources are missing.
            using (var popup = new PopupDlg())
            using (var status = new PrinterStatus())
            {
                Assert.NotNull(popup);
                Assert.NotNull(status);
            }
        }
    }
}
