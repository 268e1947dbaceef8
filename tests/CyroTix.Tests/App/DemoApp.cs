using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using CyroTix.Framework.Unity;
using CyroTix.Mobile.Dependency;
using CyroTix.Mobile.Model.Environment;
using CyroTix.MobileHost;
using CyroTix.Tests.Part009;
using CyroTix.Framework.Session;
using CyroTix.Toolkit.License;
using Unity;
using Xamarin.Forms;
using Xunit;

namespace CyroTix.Tests.App
{
    /// <summary>
    /// The app in the test process, started as the phone's stand-in starts it (MobileHost: the device, Forms' platform, the
    /// Bootstrapper with the Android head's services, the app on its login page), with the test thread as its UI thread;
    /// the demo server in its own process (<see cref="DemoServerProcess"/>). Both sides have the test's allowing licence
    /// guard factory. The test works the pages through the screen's commands (<see cref="Do"/>), as a person does in
    /// MobileHost. Tests using it sit in [Collection(UnityCollection.Name)].
    /// </summary>
    public sealed class DemoApp : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "cyrotix-demoapp-" + Guid.NewGuid().ToString("N"));
        private readonly System.Diagnostics.Process _server;
        private readonly SynchronizationContext _context = SynchronizationContext.Current;
        private readonly string _directory = Environment.CurrentDirectory;
        private readonly CyroTix.Mobile.Interface.Platform.IPlatform _platform = RuntimeEnvironment.Platform;

        public DemoApp()
        {
            _server = DemoServerProcess.Start(Path.Combine(_folder, "databases"), out var port);
            Port = port;
            // The app's classes resolve from the container its Bootstrapper took at its first use.
            typeof(UnityBase).GetProperty(nameof(UnityBase.Container)).SetValue(null, Bootstrapper.Container);
            Server.ServerStartTests.ResetCachedStatics();
            CyroTix.MobileHost.Program.Start(Path.Combine(_folder, "phone"));
            Bootstrapper.Container.RegisterInstance<ILicenseGuardFactory>(new Server.DemoServer.AllowingGuardFactory());
            typeof(LicenseGuard).GetField("_licenseGuardFactory", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            WaitFor(l => l.Contains("button LoginButton"));
        }

        /// <summary>The demo server's port on this machine.</summary>
        public int Port { get; }

        /// <summary>The page the screen shows.</summary>
        public Page Page => Screen.CurrentPage();

        /// <summary>Carries out a screen command, lets the app do what follows, and returns the screen's lines.</summary>
        public string[] Do(string command)
        {
            Assert.True(Screen.Execute(command));
            MainLoop.Pump(TimeSpan.FromMilliseconds(200));
            return Lines();
        }

        /// <summary>The screen as MobileHost prints it, a line each.</summary>
        public string[] Lines() => Screen.Render().Split('\n').Select(l => l.TrimEnd('\r')).ToArray();

        /// <summary>Runs the app's loop until the screen shows a line that satisfies <paramref name="seen"/>.</summary>
        public string[] WaitFor(Func<string, bool> seen, int seconds = 60)
        {
            var until = DateTime.UtcNow.AddSeconds(seconds);
            while (true)
            {
                MainLoop.Pump(TimeSpan.FromMilliseconds(100));
                var lines = Lines();
                if (lines.Any(seen))
                    return lines;
                Assert.True(DateTime.UtcNow < until, "the screen never showed the expected line:\n" + string.Join("\n", lines));
            }
        }

        /// <summary>Signs in on the login page's manual entry as the demo's admin, and waits for the page after it.</summary>
        public string[] SignIn()
        {
            foreach (var command in new[] { "set ServerAddress localhost:" + Port, "set InstallId DEMO", "set ClientNumber 1",
                "set UserLogin admin", "set UserPassword secret", "tap LoginButton" })
                Do(command);
            return WaitFor(l => l.StartsWith("=== ") && !l.Contains("\"Manuell\""));
        }

        public void Dispose()
        {
            _server.StandardInput.Close();
            if (!_server.WaitForExit(10000))
                _server.Kill(true);
            Server.ServerStartTests.ResetCachedStatics();
            // The app's session and what it read of the demo installation (definitions, records), which the in-process
            // server of a later test would take for its own.
            SecurityToken.ClientToken = null;
            CyroTix.DefLib.Access.Db.DefDbWorld.ClearCache();
            CyroTix.Server.DbLayer.Api.Lib.Util.DefUtils.ClearCache("DEMO");
            typeof(CyroTix.DefLib.Access.DataWorld).GetField("_configuration", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            ZalroNor.AppRuntimeFactory.ClearRuntimes();
            ZalroNor.Factory.AppStackFactory.ClearFactories();
            typeof(LicenseGuard).GetField("_licenseGuardFactory", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            // The app's container (its Bootstrapper's) stays for the next app; the other tests get a fresh one.
            typeof(UnityBase).GetProperty(nameof(UnityBase.Container)).SetValue(null, null);
            UnityBase.Reinit();
            // Forms' platform and the device as the other view tests have them.
            Device.PlatformServices = new TestPlatform();
            RuntimeEnvironment.Platform = _platform;
            SynchronizationContext.SetSynchronizationContext(_context);
            Environment.CurrentDirectory = _directory;
            try { Directory.Delete(_folder, true); } catch (IOException) { }
        }
    }
}
