using System.Linq;
using CyroTix.Framework.Session;
using CyroTix.Tests.Part008;
using Xunit;

namespace CyroTix.Tests.App
{
    /// <summary>
    /// The session on the app's login page and menu: the client list, "Angemeldet bleiben", the
    /// expired password's change and log off, on the demo installation.
    /// </summary>
    [Collection(UnityCollection.Name)]
    public sealed class SessionTests
    {
        private static bool Home(string line) => line.StartsWith("=== ") && !line.Contains("\"Manuell\"");

        [Fact]
        public void EmptyClientNumber_SignsInToTheOnlyClientOfTheUsersList()
        {
            using (var app = new DemoApp())
            {
                Assert.Contains(app.SignIn(client: ""), l => l.EndsWith("label NavTitleLabel: Demo - DEMO"));
            }
        }

        [Fact]
        public void RememberMe_TheAppsNextStartSignsInFromTheStoredTicket()
        {
            using (var app = new DemoApp())
            {
                app.Do("set RememberMeCheckbox on");
                app.SignIn();

                // the phone starts the app anew: the session of the run before is gone, the phone's store is kept
                SecurityToken.ClientToken = null;
                new CyroTix.Mobile.App().SendStart();

                Assert.Contains(app.WaitFor(Home), l => l.EndsWith("label NavTitleLabel: Demo - DEMO"));
            }
        }

        [Fact]
        public void RememberMe_TheStoredTicketSignsInAgainWithTheTokenSourceGiven()
        {
            using (var app = new DemoApp())
            {
                app.Do("set RememberMeCheckbox on");
                app.SignIn();

                // the compact sign-in's ticket is kept for its own source
                var stored = Mobile.Model.Environment.RuntimeEnvironment.Platform.RetrieveSecureInformation("reauth");
                var token = new Mobile.Data.BaseApiService().ReauthAsync(System.Guid.Parse(stored["ticketId"]), TokenSource.MobileCompact,
                    stored["server"], stored["installid"], stored["firstHash"], stored["salt"]);

                Assert.Equal(TokenSource.MobileCompact, token?.TokenSource);
            }
        }

        [Fact]
        public void ExpiredPassword_IsChangedOnItsPage_AndTheNewOneSignsIn()
        {
            using (var app = new DemoApp())
            {
                Assert.Equal("=== ChangePasswordPage", app.SignIn("monteur", "geheim")[0]);

                // old, new and repeated password, the last first: a filled field adds a line after it
                foreach (var command in new[] { "set 6 Montage1", "set 4 Montage1", "set 2 geheim", "tap LoginButton" })
                    app.Do(command);
                app.WaitFor(l => l == "=== ContentPage \"Manuell\"");
                app.Do("set UserPassword Montage1");
                app.Do("tap LoginButton");

                Assert.Contains(app.WaitFor(Home), l => l.EndsWith("label NavTitleLabel: Demo - DEMO"));
            }
        }

        [Fact]
        public void LogOff_FromTheMenu_ReturnsToTheLoginPage_WithoutTheStoredTicket()
        {
            using (var app = new DemoApp())
            {
                app.Do("set RememberMeCheckbox on");
                app.SignIn();

                var item = app.Do("tap Image").First(l => l.EndsWith(" label: Abmelden")).Trim().Split(' ')[0];
                app.Do("tap " + (int.Parse(item) - 1));

                var login = app.WaitFor(l => l == "=== ContentPage \"Manuell\"");
                Assert.Contains(login, l => l.EndsWith("entry UserPassword: \"\""));
                Assert.Empty(Mobile.Model.Environment.RuntimeEnvironment.Platform.RetrieveSecureInformation("reauth"));
            }
        }
    }
}
