using System.Linq;
using CyroTix.Mobile.UI.Pages;
using CyroTix.Tests.App;
using Xamarin.Forms;
using Xunit;
using ZXing.Net.Mobile.Forms;

namespace CyroTix.Tests.MobileHost
{
    [Collection(CyroTix.Tests.Part008.UnityCollection.Name)]
    public class ScreenTests
    {
        /// <summary>
        /// The phone's screen sends Appearing to a page as it comes on the screen and Disappearing as it leaves: the QR
        /// scan page that the login's QR tab pushes starts its camera on Appearing and stops it on Disappearing.
        /// </summary>
        [Fact]
        public void TheLoginsQrScanPage_ScansWhileItIsShown()
        {
            using (var app = new DemoApp())
            {
                app.Do("tap QR");
                app.Do("tap QrIcon");
                var page = Assert.IsType<QrCodeScanPage>(app.Page);
                var scanner = page.Descendants().OfType<ZXingScannerView>().Single();
                Assert.True(scanner.IsScanning);

                app.Do("tap Abbrechen");
                Assert.IsNotType<QrCodeScanPage>(app.Page);
                Assert.False(scanner.IsScanning);
            }
        }
    }
}
