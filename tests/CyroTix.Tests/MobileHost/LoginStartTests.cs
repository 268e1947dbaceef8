using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Xunit;

namespace CyroTix.Tests.MobileHost
{
    /// <summary>
    /// Starts the app the way the README does (<c>dotnet run --project stubs/MobileHost</c>) and works its login page
    /// through the host's typed commands: App() -> NavigationHelper.ShowLogin -> LoginPage -> Login -> ManualEntryView.
    /// </summary>
    public sealed class LoginStartTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own home folder. It is handed to the host as
        /// CYROTIX_MOBILE_HOME and deleted on dispose.
        /// </summary>
        private readonly string _home = Path.Combine(Path.GetTempPath(), "cyrotix-mobilehost-" + Guid.NewGuid().ToString("N"));
        private readonly StringBuilder _output = new StringBuilder();
        private readonly System.Diagnostics.Process _host;

        public LoginStartTests()
        {
            var root = AppContext.BaseDirectory;
            // Walks up from the test output folder until it reaches the folder that holds
            // CyroTix.csproj.
            while (!File.Exists(Path.Combine(root, "CyroTix.csproj")))
                root = Path.GetDirectoryName(root);
            var start = new ProcessStartInfo("dotnet", $"run --project \"{Path.Combine(root, "stubs", "MobileHost")}\"")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false
            };
            start.Environment["CYROTIX_MOBILE_HOME"] = _home;
            _host = System.Diagnostics.Process.Start(start);
            // The handlers run on pool threads, so every read and write of _output takes its lock.
            _host.OutputDataReceived += (s, e) => { lock (_output) _output.AppendLine(e.Data); };
            // Standard error is read and dropped so that a full error pipe cannot stall the host.
            _host.ErrorDataReceived += (s, e) => { };
            _host.BeginOutputReadLine();
            _host.BeginErrorReadLine();
        }

        public void Dispose()
        {
            if (!_host.HasExited)
            {
                // quit asks the host to end itself. If it is still running after 10 seconds,
                // Kill(true) ends the whole process tree, including the app that dotnet run
                // started.
                _host.StandardInput.WriteLine("quit");
                if (!_host.WaitForExit(10000))
                    _host.Kill(true);
            }
            if (Directory.Exists(_home))
                Directory.Delete(_home, true);
        }

        /// <summary>Types "print" until the screen's last page shows a line that satisfies <paramref name="seen"/>.</summary>
        private string[] WaitForScreen(Func<string, bool> seen, int seconds)
        {
            var until = DateTime.UtcNow.AddSeconds(seconds);
            while (true)
            {
                string[] screen;
                lock (_output)
                {
                    var text = _output.ToString();
                    // Only the text from the last "=== " header onward is checked, so an earlier
                    // screen cannot satisfy the predicate. With no header yet, LastIndexOf gives
                    // -1 and the whole output is used.
                    screen = text.Substring(Math.Max(0, text.LastIndexOf("=== ", StringComparison.Ordinal))).Split('\n').Select(l => l.TrimEnd('\r')).ToArray();
                }
                if (screen.Any(seen))
                    return screen;
                // Once the deadline has passed, this fails and puts the last screen in the
                // message.
                Assert.True(DateTime.UtcNow < until, "screen never showed the expected line:\n" + string.Join("\n", screen));
                Thread.Sleep(500);
                // print makes the host write its current screen again, so the next pass sees the
                // page as it stands now.
                _host.StandardInput.WriteLine("print");
            }
        }

        [Fact]
        public void LoginPageComesUp_AndALoginWhereNoServerListens_ShowsTheAppsErrorForTheTypedAddress()
        {
            // The long wait covers dotnet run building and starting the host.
            var screen = WaitForScreen(l => l.Contains("button LoginButton"), 180);
            Assert.Contains(screen, l => l.StartsWith("=== ContentPage \"Manuell\""));
            foreach (var field in new[] { "UserLogin", "UserPassword", "ServerAddress", "InstallId", "ClientNumber" })
                Assert.Contains(screen, l => l.Contains("entry " + field + ":"));

            // A loopback port that nothing listens on.
            var address = "localhost:" + CyroTix.Tests.Server.ServerStartTests.FreePort();

            foreach (var command in new[] { "set UserLogin admin", "set UserPassword geheim", "set ServerAddress " + address,
                "set InstallId 1", "set ClientNumber 1", "tap LoginButton" })
                _host.StandardInput.WriteLine(command);

            // ManualEntryView puts the failure of CallableFactory's first call (the salt) in its LoginInfo line;
            // the refused connection names the address typed in.
            screen = WaitForScreen(l => l.Contains("label Label:"), 60);
            var info = screen.Single(l => l.Contains("label Label:"));
            Assert.Contains(address, info);
            Assert.Contains(screen, l => l.Contains("entry ServerAddress: \"" + address + "\""));
            Assert.Contains(screen, l => l.Contains("button LoginButton"));
        }

        [Fact]
        public void LoginOfTheDemoAdminAtTheStartedServer_ShowsTheLicenceRefusal()
        {
            using (var server = CyroTix.Tests.Server.ServerStartTests.StartServer(Path.Combine(_home, "databases"), out var port))
            {
                try
                {
                    // The server must announce that it is listening before the host is told to log
                    // in.
                    Assert.StartsWith("listening on", server.StandardOutput.ReadLine());
                    WaitForScreen(l => l.Contains("button LoginButton"), 180);
                    foreach (var command in new[] { "set UserLogin admin", "set UserPassword secret", "set ServerAddress localhost:" + port,
                        "set InstallId DEMO", "set ClientNumber 1", "tap LoginButton" })
                        _host.StandardInput.WriteLine(command);

                    // The demo installation has no licence: the minimal guard refuses the session (AuthenticationException
                    // "Anmeldung fehlgeschlagen. (UserLimitHit)"), which ManualEntryView shows as its failed login.
                    var screen = WaitForScreen(l => l.Contains("label Label:"), 60);
                    Assert.Contains(screen, l => l.EndsWith("label Label: Anmeldung fehlgeschlagen. Bitte später erneut versuchen."));
                }
                finally
                {
                    // The server is killed even when an assertion fails. WaitForExit then lets
                    // Dispose delete the databases folder under _home.
                    server.Kill();
                    server.WaitForExit();
                }
            }
        }
    }
}
