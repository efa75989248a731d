/*
 * For each indicator model, feeds weight lines over TCP to a RemoteScale. It checks gross, units,
 * stability, a zero command and a later weight change.
 */
using SeltaTro.Garvevo;
using SeltaTro.Serial;
using Xunit;

namespace SeltaTro.Tests.Devices
{
    public class RemoteScaleTests
    {
        // Models: 0 ZENDALIA (ZM305 line), 1 Extended, 2 Mettler (Toledo line).
        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        [InlineData(2)]
        public void FollowsTheWeightLinesAndSendsZero(int model)
        {
            using (var indicator = new global::Devices.Indicator(0, model) { Weight = 1250, Units = "kg" })
            using (var port = new UniPort { Mode = UniPort.PortMode.TCP, Host = "127.0.0.1", Port = indicator.Port })
            {
                var scale = new RemoteScale { port = port, Model = model };
                port.Open();
                scale.Start();
                try
                {
                    Assert.True(Wait.Until(() => scale.IsValid && scale.Gross == 1250));
                    Assert.Equal("kg", scale.Units);
                    Assert.True(scale.IsStable);

                    scale.ZeroScale();
                    Assert.True(Wait.Until(() => scale.Gross == 0));
                    Assert.Contains("Z", indicator.Commands);

                    indicator.Weight = 1150;
                    indicator.Stable = false;
                    // After zeroing at 1250, a reading of 1150 shows as a gross of 1150 - 1250 =
                    // -100.
                    Assert.True(Wait.Until(() => scale.Gross == -100));
                    if (model != 0) // the ZM305 line carries no motion flag
                        Assert.True(Wait.Until(() => !scale.IsStable));
                }
                finally
                {
                    // The finally block stops the scale and closes the port even when a wait
                    // fails.
                    scale.Stop();
                    port.Close();
                }
            }
        }
    }
}
