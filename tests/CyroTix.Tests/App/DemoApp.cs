using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using CyroTix.Framework.Unity;
using CyroTix.Mobile.Dependency;
using CyroTix.Mobile.Model.Environment;
using CyroTix.Mobile.Scripting;
using CyroTix.MobileHost;
using CyroTix.Tests.Part009;
using CyroTix.DefLib.Access.Db;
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
        /// <summary>The demo server's databases (the SQL Server stand-in's files).</summary>
        private string Databases => Path.Combine(_folder, "databases");
        private readonly System.Diagnostics.Process _server;
        private readonly SynchronizationContext _context = SynchronizationContext.Current;
        private readonly string _directory = Environment.CurrentDirectory;
        private readonly CyroTix.Mobile.Interface.Platform.IPlatform _platform = RuntimeEnvironment.Platform;

        /// <summary>Starts the app, its server with the installations of <paramref name="installs"/> when given.</summary>
        public DemoApp(string installs = null)
        {
            _server = DemoServerProcess.Start(Databases, out var port, installs);
            Port = port;
            // The app's classes resolve from the container its Bootstrapper took at its first use.
            SetContainer(Bootstrapper.Container);
            // App() takes this thread as its main thread, once per process.
            typeof(MainThreadInvoker).GetField("_mainThreadId", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, int.MinValue);
            Server.ServerStartTests.ResetCachedStatics();
            // The app's definitions, made with the app's own settings, not with what earlier tests left.
            typeof(CyroTix.DefLib.Access.DataWorld).GetField("_configuration", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            DefDbWorld.ClearCache();
            CyroTix.MobileHost.Program.Start(PhoneFolder);
            Bootstrapper.Container.RegisterInstance<ILicenseGuardFactory>(new Server.DemoServer.AllowingGuardFactory());
            typeof(LicenseGuard).GetField("_licenseGuardFactory", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            WaitFor(l => l.Contains("button LoginButton"));
        }

        /// <summary>The demo server's port on this machine.</summary>
        public int Port { get; }

        /// <summary>The phone's folder: the device's files (MobileHost's CYROTIX_MOBILE_HOME).</summary>
        public string PhoneFolder => Path.Combine(_folder, "phone");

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

        /// <summary>
        /// Signs in on the login page's manual entry (as the demo's admin unless told, the Compact switch as given), and waits
        /// for the page after it; returns the screen.
        /// </summary>
        public string[] SignIn(string user = "admin", string password = "secret", string client = "1", bool compact = true)
        {
            foreach (var command in new[] { "set ServerAddress localhost:" + Port, "set InstallId DEMO", "set ClientNumber " + client,
                "set UserLogin " + user, "set UserPassword " + password, "set SwitchCompact " + (compact ? "on" : "off"), "tap LoginButton" })
                Do(command);
            return WaitFor(l => l.StartsWith("=== ") && !l.Contains("\"Manuell\""));
        }

        /// <summary>Taps what the screen shows just before the label (an overview icon's tile, a search result's row).</summary>
        public void TapAbove(string label) => Do("tap " + No(Lines(), " label: " + label, -1));

        /// <summary>The screen's number of the line that ends with <paramref name="text"/>, moved by <paramref name="offset"/> lines.</summary>
        public static string No(string[] lines, string text, int offset)
        {
            var line = lines.First(l => l.EndsWith(text)).Trim();
            return (int.Parse(line.Substring(0, line.IndexOf(' '))) + offset).ToString();
        }

        /// <summary>
        /// The first row that <paramref name="sql"/> selects (null: none) from the demo server's database, read as the server
        /// reads it (the SQL Server stand-in's database in this app's folder); <paramref name="values"/> are its @p0, @p1, ...
        /// </summary>
        public object[] DbRow(string sql, params object[] values)
        {
            using (var connection = new CyroTix.Stubs.SqlServerStandIn.StandInProviderFactory(Databases, _ => null).CreateConnection())
            {
                connection.ConnectionString = "Initial Catalog=CYROTIX_DEMO";
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = sql;
                    for (var i = 0; i < values.Length; i++)
                    {
                        var parameter = command.CreateParameter();
                        parameter.ParameterName = "@p" + i;
                        parameter.Value = values[i];
                        command.Parameters.Add(parameter);
                    }
                    using (var reader = command.ExecuteReader())
                    {
                        if (!reader.Read())
                            return null;
                        var row = new object[reader.FieldCount];
                        reader.GetValues(row);
                        return row;
                    }
                }
            }
        }

        private static void SetContainer(IUnityContainer container) =>
            typeof(UnityBase).GetProperty(nameof(UnityBase.Container)).SetValue(null, container);

        /// <summary>
        /// The Bootstrapper keeps the container it finds at its first use for good; it gets one of its own before any test
        /// runs, which no test's UnityBase.Reinit disposes.
        /// </summary>
        [ModuleInitializer]
        internal static void GiveTheBootstrapperItsContainer()
        {
            var previous = UnityBase.Container;
            SetContainer(new UnityContainer());
            RuntimeHelpers.RunClassConstructor(typeof(Bootstrapper).TypeHandle);
            SetContainer(previous);
        }

        public void Dispose()
        {
            _server.StandardInput.Close();
            if (!_server.WaitForExit(10000))
                _server.Kill(true);
            // The app's channel to its server.
            CyroTix.Server.Network.Lib.Callable.CallableFactory.Close();
            Server.ServerStartTests.ResetCachedStatics();
            // Its script cache's file store, in this app's folder.
            typeof(CyroTix.Mobile.Service.ScriptCacheService).GetField("Store", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            typeof(LicenseGuard).GetField("_licenseGuardFactory", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            // The Bootstrapper's container stays for the next app, undisposed; the other tests get a fresh one.
            SetContainer(new UnityContainer());
            // What the app read for the installation (its definitions) and its session.
            DefDbWorld.ClearCache();
            CyroTix.Server.DbLayer.Api.Lib.Util.DefUtils.ClearCache("DEMO");
            typeof(CyroTix.DefLib.Access.DataWorld).GetField("_configuration", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            SecurityToken.ClientToken = null;
            // the token the app's bindings left on its UI thread (this one)
            typeof(SecurityToken).GetField("_threadToken", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            SecurityToken.AppendSecurityId(null);
            Application.Current = null;
            // Its rule runtime and brick tables of the demo installation, which would run a later server's data rules.
            ZalroNor.AppRuntimeFactory.ClearRuntimes();
            ZalroNor.Factory.AppStackFactory.ClearFactories();
            CyroTix.Process.Lib.Brick.BrickDefinitionFactory.ClearFactories();
            // Forms' platform and the device as the other view tests have them.
            Device.PlatformServices = new TestPlatform();
            RuntimeEnvironment.Platform = _platform;
            SynchronizationContext.SetSynchronizationContext(_context);
            Environment.CurrentDirectory = _directory;
            try { Directory.Delete(_folder, true); } catch (IOException) { }
        }
    }
}
