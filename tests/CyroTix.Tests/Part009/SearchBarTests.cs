using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xunit;

namespace CyroTix.Tests.Part009
{
    // Application.Current is one static for all tests: these run apart from the others.
    [Collection(CyroTix.Tests.Part008.UnityCollection.Name)]
    public class SearchBarTests
    {
        public SearchBarTests()
        {
            TestPlatform.Ensure();
            // The bar sizes its margins from the app's main page, as on a device.
            if (Application.Current?.MainPage == null)
                Application.Current = new Application { MainPage = new ContentPage() };
        }

        [Fact]
        public async Task QuickTyping_GivesOneTextChangedWithTheLatestText()
        {
            var bar = new CyroTix.Mobile.UI.Pages.Search.SearchBar();
            var texts = new List<string>();
            // The event may arrive on another thread, so the list is locked.
            bar.TextChanged += (s, e) => { lock (texts) texts.Add(e.NewTextValue); };

            bar.Text = "A";
            bar.Text = "Au";
            bar.Text = "Auf";
            // Quick changes are debounced into one TextChanged carrying only the last text. The
            // delay must outlast the debounce interval.
            await Task.Delay(1500);

            lock (texts)
                Assert.Equal(new[] { "Auf" }, texts);
        }

        [Fact]
        public async Task SetTextWithoutEvent_RaisesNoTextChanged()
        {
            var bar = new CyroTix.Mobile.UI.Pages.Search.SearchBar();
            var raised = false;
            bar.TextChanged += (s, e) => raised = true;

            // The text changes, but no TextChanged may follow, even after the debounce wait.
            bar.SetTextWithoutEvent("4711");
            await Task.Delay(1200);

            Assert.False(raised);
            Assert.Equal("4711", bar.Text);
        }
    }
}
