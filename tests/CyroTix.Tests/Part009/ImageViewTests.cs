using CyroTix.Mobile.UI.Controls.Signature;
using Xamarin.Forms;
using Xunit;

namespace CyroTix.Tests.Part009
{
    public class ImageViewTests
    {
        [Fact]
        public void SignatureImage_IsShownInTheView()
        {
            // Creating Forms views needs Device.PlatformServices, which Ensure sets.
            TestPlatform.Ensure();
            var source = ImageSource.FromFile("unterschrift.png");

            var view = new ImageView(null, source);

            Assert.Same(source, view.FindByName<Image>("ImgContent").Source);
        }
    }
}
