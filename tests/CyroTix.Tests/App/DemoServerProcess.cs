using System;
using System.Diagnostics;
using System.IO;
using CyroTix.Framework.Unity;
using CyroTix.Server.Host;
using CyroTix.Framework.Session;
using CyroTix.Toolkit.License;
using Unity;

namespace CyroTix.Tests.App
{
    /// <summary>
    /// The demo server in a process of its own for the app's page tests, whose app runs in the test process with its own
    /// container: the server's start (Program.Register, the SQL Server stand-in in a temp folder) with the test's allowing
    /// licence guard factory. The test assembly is that program (<c>dotnet CyroTix.Tests.dll demo-server FOLDER PORT</c>);
    /// it answers until its standard input closes.
    /// </summary>
    public static class DemoServerProcess
    {
        public static int Main(string[] args)
        {
            if (args.Length != 3 || args[0] != "demo-server")
                return 2;
            Program.Register(UnityBase.Container, args[1]);
            UnityBase.Container.RegisterInstance<ILicenseGuardFactory>(new Server.DemoServer.AllowingGuardFactory());
            using (var listener = new InvokeListener("localhost", int.Parse(args[2])))
            {
                listener.Start();
                Console.WriteLine("listening");
                Console.In.ReadToEnd();
            }
            return 0;
        }

        /// <summary>
        /// Starts it on a free loopback port, its databases in <paramref name="folder"/>, its installations from
        /// <paramref name="installs"/> when given (else the demo's beside the tests); returns once it listens.
        /// </summary>
        public static System.Diagnostics.Process Start(string folder, out int port, string installs = null)
        {
            port = Server.ServerStartTests.FreePort();
            var start = new ProcessStartInfo("dotnet",
                $"\"{typeof(DemoServerProcess).Assembly.Location}\" demo-server \"{folder}\" {port}")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false
            };
            if (installs != null)
                start.Environment[CyroTix.Server.CoreApi.Lib.AdminApi.SettingsFileVariable] = installs;
            var server = System.Diagnostics.Process.Start(start);
            if (server.StandardOutput.ReadLine() != "listening")
                throw new InvalidOperationException("the demo server did not start");
            return server;
        }
    }
}
