/*
 * Builds the app's Unity dependency graph at startup: the static constructor takes the shared
 * container from UnityBase, and Run fills it with logging, licensing, script, API-definition and
 * client networking registrations. Most services are container-controlled singletons, while
 * loggers, runtimes, script wrappers and communication channels are transient and built anew on
 * each resolve. Run has to finish before other code resolves from Container, and platform projects
 * add their own types through the optional callback.
 */
using System;
using ZalroNor;
using ZalroNor.APIDefinitionFactory;
using ZalroNor.APIDefinitionFactory.Impl;
using ZalroNor.Configuration;
using ZalroNor.Loader;
using ZalneVio.Common.RightContext;
using ZalneVio.Common.Session;
using CyroTix.Config.Editors.Api;
using CyroTix.Db.Connection.License;
using CyroTix.DBLayer.Traditional.Context;
using CyroTix.DefLib.Access;
using CyroTix.DefLib.Core;
using CyroTix.MultiLang;
using CyroTix.Process.Lib.Cache;
using CyroTix.Process.Lib.Compiler.SpecialApiDefinitions;
using CyroTix.Process.Lib.Interpreter;
using CyroTix.Process.Lib.Language.Payload;
using CyroTix.Server.CoreApi.Lib.Network;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Channel;
using CyroTix.Server.Network.Lib.Channel.Impl;
using CyroTix.Server.Network.Lib.Dispatcher;
using CyroTix.Server.Network.Lib.Formatter;
using CyroTix.Server.Network.Lib.RemoteTable.RemoteTable;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Session;
using CyroTix.Framework.Unity;
using CyroTix.Mobile.Data;
using CyroTix.Mobile.Interface.Auth;
using CyroTix.Mobile.Interface.Repository;
using CyroTix.Mobile.Logging;
using CyroTix.Mobile.Model.Environment;
using CyroTix.Mobile.Network;
using CyroTix.Mobile.Scripting;
using CyroTix.Mobile.Service;
using CyroTix.Mobile.Service.Auth;
using CyroTix.Process.Lib.Cache;
using CyroTix.Toolkit.Enums;
using CyroTix.Toolkit.License;
using CyroTix.Toolkit.Logging;
using CyroTix.Toolkit.Session;
using CyroTix.Vfm.Common;
using CyroTix.Vfm.Common.Network;
using CyroTix.Vfm.Common.StateTables;
using Unity;
using Unity.Injection;
using Unity.Lifetime;
using File = System.IO.File;

namespace CyroTix.Mobile.Dependency
{
    public class Bootstrapper
    {
        /// <summary>
        /// Runs once before the first use of Bootstrapper, so Container keeps whatever
        /// UnityBase.Container held at that moment; the property has no setter and is never
        /// reassigned.
        /// </summary>
        static Bootstrapper()
        {
            Container = UnityBase.Container;
        }

        public static IUnityContainer Container { get; }

        /// <summary>
        /// Resolving an interface with no mapping fails in Unity, so this has to run before code
        /// resolves from Container; types not registered here, such as the ITextMeter that
        /// TabGroupTitleCroppConverter resolves, have to come from registerPlatformTypes.
        /// </summary>
        public static void Run(Action<IUnityContainer> registerPlatformTypes = null)
        {
            #region Basis setup
            // With no container, Run registers nothing and returns silently, so later calls on
            // Container fail.
            if (Container == null)
                return;

            // Register Log4Net
            Container.RegisterType<ILanronoLogger, Log4NetLogger>(new TransientLifetimeManager());

            // Log4Net internal setup
            Log4NetHelper.Init();

            // Calling the server must use the correct mapping type. 
            Server.Network.Lib.Formatter.WaveFormatter.WaveFormatterTypeMapper.UsePclMapping = true;

            // The platform callback runs before the shared registrations below; Unity keeps the
            // last default registration for a type, so an interface registered both here and
            // further down ends up with the shared mapping.
            registerPlatformTypes?.Invoke(Container);

            // Register Db license factory
            Container.RegisterType<ILicenseGuardFactory, LicenseGuardFactory>(new ContainerControlledLifetimeManager());

            // Register Machine Key access functions
            Container.RegisterType<IMachineLicense, EmptyMachineLicense>(new ContainerControlledLifetimeManager());

            // Register Runtime
            Container.RegisterType<IAppRuntime, AppRuntimeMobile>(new TransientLifetimeManager());

            // Register Api Service
            Container.RegisterType<IApiService, BaseApiService>(new ContainerControlledLifetimeManager());
            
            // Register User Action
            Container.RegisterType<IUserManager, UserManager>(new ContainerControlledLifetimeManager());

            // Setup Brick table
            Container.RegisterType<IBrickTable>(new ContainerControlledLifetimeManager(),
                new InjectionFactory(x => MobileBrickTable.Instance));
            
            // Setup Def Manger factory
            Container.RegisterType<IDefManagerFactory, MobileDefManagerFactory>(new ContainerControlledLifetimeManager());

            // Ignore culture during mobile runtime
            Container.RegisterType<ICultureSettings, IgnoreCultureSettings>(new ContainerControlledLifetimeManager());

            // Setup Image test service
            Container.RegisterType<IBinaryImageTestService, BinaryImageTestService>(
                new ContainerControlledLifetimeManager());

            // Maps IApiResolver to MobileBrickTable through normal construction, not through
            // MobileBrickTable.Instance as the IBrickTable registration above does.
            Container.RegisterType<IApiResolver, MobileBrickTable>(new ContainerControlledLifetimeManager());

            // Setup Script Loader
            Container.RegisterType<IScriptLoader, ScriptLoader>(new ContainerControlledLifetimeManager());

            // Under the container-controlled lifetime the factory runs once, and every resolve
            // then returns ScriptCache.Instance.
            Container.RegisterType<IScriptSourceLoader>(new ContainerControlledLifetimeManager(),
                new InjectionFactory(x => ScriptCache.Instance));

            Container.RegisterType<ILocalScriptCachePersister, ScriptCacheService>(new ContainerControlledLifetimeManager());

            Container.RegisterType<ICompilerService, ScriptInterpreterCompilerService>(new ContainerControlledLifetimeManager());
            #endregion

            #region Client

            Container.RegisterType<IProxyFactory, MobileProxyFactory>(new ContainerControlledLifetimeManager());
            Container.RegisterType<ICallDispatcher, ClientCallDispatcher>(new ContainerControlledLifetimeManager());
            Container.RegisterType<IDefCoreConfiguration, EuroBasedDefCoreConfiguration>(new ContainerControlledLifetimeManager());
            Container.RegisterType<IDefAccessConfiguration, DefAccessConfiguration>(new ContainerControlledLifetimeManager());
            Container.RegisterType<IPayloadFactory, PayloadDummyFactory>(new ContainerControlledLifetimeManager());

            // Transient with a factory, so each resolve builds a fresh LibServerCallWrapper rather
            // than sharing one.
            Container.RegisterType<IExecuteScriptWrapper>(new TransientLifetimeManager(), new InjectionFactory(x => new LibServerCallWrapper()));

            #endregion

            // Setup APIs
            Container.RegisterType<IApiDefinitionFactory, ApiFunctionDefinitionFactory>(BrickFunctionTypes.ApiFunction.ToString(), new ContainerControlledLifetimeManager());
            // The API definition factories are named registrations keyed by the BrickFunctionTypes
            // member name, so a caller resolves one by that name, for example "Svo".
            Container.RegisterType<IApiDefinitionFactory, SvoApiFactory>(BrickFunctionTypes.Svo.ToString(), new ContainerControlledLifetimeManager());
            // After construction Unity sets the rule factory's Scope property to BrickScope.BIZ.
            Container.RegisterType<IApiDefinitionFactory, RulecallApiDefinitionFactory>(BrickFunctionTypes.Rule.ToString(), new ContainerControlledLifetimeManager(),
                new InjectionProperty(nameof(RulecallApiDefinitionFactory.Scope), BrickSDK1.Attr.BrickScope.BIZ));

            #region Client

            // Register CommunicationChannelProvider
            Container.RegisterType<ICommunicationChannel>(new TransientLifetimeManager(),
                new InjectionFactory(x =>
                {
                    // The registration is transient, so the address is read again on every resolve
                    // and a changed CallableFactory.Server applies to the next channel created.
                    string ep = CallableFactory.Server;
                    if (!CallableFactory.Server.StartsWith("https://", StringComparison.OrdinalIgnoreCase) &&
                        !CallableFactory.Server.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
                    {
                        var parts = CallableFactory.Server.Split(':');
                        string host = parts[0];
                        int port = 10000;
                        if (parts.Length > 1)
                        {
                            // int.Parse throws a FormatException when the text after the colon is
                            // not a number, so resolving the channel fails.
                            port = int.Parse(parts[1]);
                        }

                        ep = $"http://{host}:{port}";
                    }

                    // Every channel identifies itself to the server with the same fixed sender
                    // process and machine name and process id 0.
                    var communicationChannel = new HttpBasedCommunicationChannel(ep, false)
                    {
                        SenderProcess = "lanronoMobile",
                        SenderProcessId = 0,
                        SenderMachineName = "lanronoMobile"
                    };

                    // Send close event to the server
                    communicationChannel.OnClosePost += CallableFactory.ClientCommunicationChannelOnClose;

                    // Each resolve returns a new channel, and each one subscribes the static
                    // CallableFactory close handler.
                    return communicationChannel;
                }));

            // Register Client context
            Container.RegisterType<IServerRemoteCallTable, ServerRemoteCallTable>(new ContainerControlledLifetimeManager());

            Container.RegisterType<IRightsSettingsFactory, RightsSettingsFactoryClient>(new ContainerControlledLifetimeManager());

            Container.RegisterType<ILangCacheFactory, StaticLangCacheFactory>(new ContainerControlledLifetimeManager());

            #endregion

            // for DefAccess.dll and DefCore.dll
            new DefLib.Core.Db.Impl.DefDbObjectBase();
        }
    }
}
