using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using CyroTix.BrickSDK1.Attr;
using CyroTix.Config.Editors.Api;
using CyroTix.Db.Connection.License;
using CyroTix.Db.Connectionlib.Connection;
using CyroTix.DbLayer.Lib.Layer;
using CyroTix.DBLayer.Traditional.Context;
using CyroTix.DefLib.Access;
using CyroTix.Framework.Session;
using CyroTix.Framework.Unity;
using CyroTix.Mobile.Scripting;
using CyroTix.Mobile.Service;
using CyroTix.Process.Lib.Compiler.SpecialApiDefinitions;
using CyroTix.Process.Lib.Server;
using CyroTix.Restricts.Restriction;
using CyroTix.Server.Configuration.Util;
using CyroTix.Server.CoreApi.Configuration;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.CoreApi.Lib.Network;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Dispatcher;
using CyroTix.Server.Network.Lib.RemoteTable;
using CyroTix.Server.Network.Lib.RemoteTable.RemoteTable;
using CyroTix.Server.Network.Lib.Security;
using CyroTix.Server.Network.Lib.Security.Impl;
using CyroTix.Stubs.SqlServerStandIn;
using CyroTix.Toolkit.Enums;
using CyroTix.Toolkit.IO;
using CyroTix.Toolkit.IO.NonCached;
using CyroTix.Toolkit.Session;
using CyroTix.Vfm.Common.Network;
using Unity;
using Unity.Injection;
using Unity.Lifetime;
using ZalneVio.Common.Security;
using ZalneVio.Common.Session;
using ZalroNor;
using ZalroNor.APIDefinitionFactory;
using ZalroNor.APIDefinitionFactory.Impl;
using ZalroNor.Configuration;
using ZalroNor.Loader;

namespace CyroTix.Server.Host
{
    public static class Program
    {
        /// <summary>
        /// <c>CyroTix.Server [--host NAME] [--port N] [--sql-standin FOLDER]</c>: listens on this machine (localhost, port
        /// 10000 unless told); with --sql-standin the installations' databases are the stand-in's in FOLDER instead of
        /// their SQL Servers.
        /// </summary>
        public static int Main(string[] args)
        {
            var host = Argument(args, "--host") ?? "localhost";
            var port = int.Parse(Argument(args, "--port") ?? "10000");

            Register(UnityBase.Container, Argument(args, "--sql-standin"));
            using (var listener = new InvokeListener(host, port))
            {
                listener.Start();
                Console.WriteLine($"listening on http://{host}:{port}/Rest/System/Invoke");
                var stop = new ManualResetEventSlim();
                Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
                AppDomain.CurrentDomain.ProcessExit += (sender, e) => stop.Set();
                stop.Wait();
            }
            return 0;
        }

        /// <summary>
        /// The schema script (database.sql in the data path) of the installation whose database has the given name.
        /// </summary>
        private static string SchemaScript(string dbName)
        {
            var install = CallableFactory.Call<IAdminApi>().GetInstallIds().First(i => string.Equals(i.DbName, dbName, StringComparison.OrdinalIgnoreCase));
            return File.ReadAllText(Path.Combine(install.DataPath, "database.sql"));
        }

        private static string Argument(string[] args, string name)
        {
            var index = Array.IndexOf(args, name);
            return index >= 0 && index + 1 < args.Length ? args[index + 1] : null;
        }

        /// <summary>
        /// What the server side resolves: the call tables (the app's calls, the server's calls to its clients), the
        /// dispatcher, the proxy factory, the session tokens and the implementation of each interface of the call table
        /// that the parts hold. The database connections come from
        /// SqlClient, or from the SQL Server stand-in in <paramref name="sqlStandIn"/> when that folder is given (a
        /// database not yet there is made from the schema script database.sql in its installation's data path).
        /// </summary>
        public static void Register(IUnityContainer container, string sqlStandIn = null)
        {
            // The call table names its interfaces by the assembly names of the original libraries; every part is
            // compiled into the one assembly now.
            var assembly = typeof(ServerRemoteCallTable).Assembly;
            AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
                new AssemblyName(e.Name).Name.StartsWith("cyrotix.", StringComparison.OrdinalIgnoreCase) ? assembly : null;

            container.RegisterType<IServerRemoteCallTable, ServerRemoteCallTable>(new ContainerControlledLifetimeManager());
            container.RegisterType<IClientRemoteCallTable, ClientRemoteCallTable>(new ContainerControlledLifetimeManager());
            container.RegisterType<ICallDispatcher, ClientCallDispatcher>(new ContainerControlledLifetimeManager());
            container.RegisterType<IProxyFactory, ServerProxyFactory>(new ContainerControlledLifetimeManager());
            // The installs' licences (LicenseGuard resolves the factory; without a licence it gives the minimal guard).
            container.RegisterType<ILicenseGuardFactory, LicenseGuardFactory>(new ContainerControlledLifetimeManager());
            // The server's settings over the installations that IAdminApi reads (RecordApi asks whether an install is active).
            container.RegisterType<IServerSettings, ServerSettings>(new ContainerControlledLifetimeManager());
            // The SQL layer and the restrictions it applies to the users' queries.
            container.RegisterType<IDbLayerFactory, MsSqlDbLayerFactory>(new ContainerControlledLifetimeManager());
            container.RegisterType<IRestrictsDbLayerFactory, RestrictsDbLayerFactory>(new ContainerControlledLifetimeManager());
            container.RegisterType<IRestrictsConfiguration, RestrictsConfiguration>(new ContainerControlledLifetimeManager());
            // The installations' databases: SqlClient, or the stand-in's in the given folder.
            container.RegisterInstance<IConnectionFactory>(sqlStandIn == null
                ? new MsSqlConnectionFactory()
                : new MsSqlConnectionFactory(new StandInProviderFactory(Directory.CreateDirectory(sqlStandIn).FullName, SchemaScript)));
            container.RegisterInstance<ISecurityTokenAuthenticatorFactory>(
                new SecurityTokenAuthenticatorFactory(SecurityTokenAuthenticator.Instance, ClientSecurityAuthenticator.Instance));
            container.RegisterType<IRightsSettingsFactory, RightsSettingsFactory>(new ContainerControlledLifetimeManager());
            // The culture a session binds to its thread (SecurityToken.Bind), as the app's Bootstrapper registers it.
            container.RegisterType<ICultureSettings, IgnoreCultureSettings>(new ContainerControlledLifetimeManager());
            // The installations' definitions (DefDbWorld, DefViewWorld), read from their data paths through IDefReaderApi,
            // and their currencies and languages from IAdminApi, as the app registers them.
            container.RegisterType<IDefManagerFactory, DefManagerFactory>(new ContainerControlledLifetimeManager());
            container.RegisterType<IDefAccessConfiguration, DefAccessConfiguration>(new ContainerControlledLifetimeManager());
            container.RegisterType<IFileSystemFactory, NonCachedFileSystemFactory>(new ContainerControlledLifetimeManager());
            // The rule runtime that saving records runs the data rules through (AppRuntimeFactory), over the installations'
            // scripts as ProcessApi reads them, with the bricks, compiler and brick factories the app's Bootstrapper registers.
            container.RegisterType<IAppRuntime, AppRuntime>(new TransientLifetimeManager());
            container.RegisterType<IScriptLoader, ServerScriptLoader>(new ContainerControlledLifetimeManager());
            container.RegisterType<IBrickTable>(new ContainerControlledLifetimeManager(), new InjectionFactory(x => MobileBrickTable.Instance));
            container.RegisterType<IApiResolver, MobileBrickTable>(new ContainerControlledLifetimeManager());
            container.RegisterType<ICompilerService, ScriptInterpreterCompilerService>(new ContainerControlledLifetimeManager());
            container.RegisterType<IApiDefinitionFactory, ApiFunctionDefinitionFactory>(BrickFunctionTypes.ApiFunction.ToString(), new ContainerControlledLifetimeManager());
            container.RegisterType<IApiDefinitionFactory, SvoApiFactory>(BrickFunctionTypes.Svo.ToString(), new ContainerControlledLifetimeManager());
            container.RegisterType<IApiDefinitionFactory, RulecallApiDefinitionFactory>(BrickFunctionTypes.Rule.ToString(), new ContainerControlledLifetimeManager(),
                new InjectionProperty(nameof(RulecallApiDefinitionFactory.Scope), BrickScope.BIZ));

            var types = assembly.GetTypes();
            foreach (var api in new ServerRemoteCallTable().Apis)
            {
                var apiInterface = Type.GetType(api.TypeName);
                if (apiInterface == null || container.IsRegistered(apiInterface))
                    continue;
                // The *MockUp classes are the client-side proxies of the same interface.
                var implementations = types.Where(t => t.IsClass && !t.IsAbstract && apiInterface.IsAssignableFrom(t)
                                                       && !t.Name.EndsWith("MockUp", StringComparison.Ordinal)).ToList();
                if (implementations.Count == 1)
                    container.RegisterType(apiInterface, implementations[0], new ContainerControlledLifetimeManager());
            }
        }
    }
}
