/*
 * Serves each model's frame from a TCP card reader device and checks the site and access codes
 * that CardReader reports when OnCardScanned fires.
 */
using SeltaTro.Serial;
using Xunit;

namespace SeltaTro.Tests.Devices
{
    public class CardReaderTests
    {
        /// <summary>
        /// The Chinese frame carries only an access code, read as 1234 with site 0.
        /// </summary>
        [Theory]
        [InlineData(CardReaderModel.Chinese, "\n1234\r", 0UL, 1234UL)]
        [InlineData(CardReaderModel.HID, "\u00010000000A246800\u0002", 5UL, 4660UL)]
        [InlineData(CardReaderModel.TRES, "\n000002690000000000000000\r", 0UL, 1234UL)]
        public void RaisesOnCardScannedWithTheDecodedNumber(CardReaderModel model, string frame, ulong site, ulong access)
        {
            using (var device = new global::Devices.CardReader(0, frame))
            using (var reader = new CardReader { Mode = UniPort.PortMode.TCP, Host = "127.0.0.1", Port = device.Port, Model = model })
            {
                ulong? scannedSite = null, scannedAccess = null;
                reader.OnCardScanned += sender => { scannedSite = reader.SiteCode; scannedAccess = reader.AccessCode; };
                reader.Open();
                // The codes are checked after Close, once the handler has stored them.
                Assert.True(Wait.Until(() => scannedAccess.HasValue));
                reader.Close();
                Assert.Equal(site, scannedSite);
                Assert.Equal(access, scannedAccess);
            }
        }
    }
}
