using CyroTix.Mobile.UI.Pages.Overview;
using Xunit;

namespace CyroTix.Tests.App
{
    /// <summary>
    /// The demo installation's mobile rules (package 0) as the app asks them, through the app's own pages against the demo
    /// server, behind the licence check.
    /// </summary>
    [Collection(CyroTix.Tests.Part008.UnityCollection.Name)]
    public sealed class DemoRulesTests
    {
        [Fact]
        public void SignIn_EndsOnTheHomePage()
        {
            using (var app = new DemoApp())
            {
                app.SignIn();

                Assert.IsType<CompactOverviewPage>(app.Page);
            }
        }
    }
}
