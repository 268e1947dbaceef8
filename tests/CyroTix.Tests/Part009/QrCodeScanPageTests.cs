using System.Threading.Tasks;
using CyroTix.Mobile.UI.Pages;
using Xamarin.Forms;
using Xunit;
using ZXing.Net.Mobile.Forms;

namespace CyroTix.Tests.Part009
{
    public class QrCodeScanPageTests
    {
        public QrCodeScanPageTests()
        {
            TestPlatform.Ensure();
        }

        private static async Task<(QrCodeScanPage page, ZXingScannerView scanner)> OpenScanPage()
        {
            var page = new QrCodeScanPage();
            // The page closes itself modally, so it sits on a modal stack like in the app.
            await page.Navigation.PushModalAsync(page);
            // SendAppearing starts the scanner, as the page would on screen.
            page.SendAppearing();
            // The scanner is expected as the first child of the page's grid.
            var scanner = (ZXingScannerView) ((Grid) page.Content).Children[0];
            return (page, scanner);
        }

        [Fact]
        public async Task AScannedCode_StopsScanningAndIsReportedAsText()
        {
            var (page, scanner) = await OpenScanPage();
            Assert.True(scanner.IsScanning);
            string reported = null;
            page.OnScanResult += text => reported = text;

            scanner.RaiseScanResult(new ZXing.Result("Reauth;srv;ep"));
            // The result is reported after an await, so the test yields before checking.
            await Task.Yield();

            Assert.False(scanner.IsScanning);
            Assert.Equal("Reauth;srv;ep", reported);
        }

        [Fact]
        public async Task AnEmptyScan_IsReportedAsEmptyString()
        {
            var (page, scanner) = await OpenScanPage();
            string reported = null;
            page.OnScanResult += text => reported = text;

            // A null result is reported as an empty string, never as null.
            scanner.RaiseScanResult(null);
            await Task.Yield();

            Assert.Equal(string.Empty, reported);
        }
    }
}
