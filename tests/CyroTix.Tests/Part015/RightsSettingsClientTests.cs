/*
 * Checks that, with RightsSettingsFactoryClient registered, RightsSettings.GetRightSettings
 * fetches a session's rights from IRightsApi and caches them per token. The test builds a
 * container in which the proxy factory asks the registered IServerRemoteCallTable for a proxy, and
 * that table holds a RightsApiStub proxy. The stub returns a prepared RightsSettings and counts
 * how often it is asked. The static stub state and the rights cache are reset before the call; the
 * cache, CallableFactory's stored factory and the global container are reset after it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using CyroTix.Framework.Currency;
using CyroTix.Framework.Session;
using CyroTix.Framework.Unity;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Channel;
using CyroTix.Server.Network.Lib.RemoteTable;
using CyroTix.Server.Network.Lib.RemoteTable.RemoteTable;
using CyroTix.Toolkit.Session;
using Unity;
using Unity.Lifetime;
using ZalneVio.Common.Session;
using Xunit;

namespace CyroTix.Tests.Part015
{
    /// <summary>
    /// The app registers RightsSettingsFactoryClient (Bootstrapper): the rights of a session come from the server's IRightsApi.
    /// </summary>
    [Collection("Part008 UnityBase")]
    public class RightsSettingsClientTests
    {
        /// <summary>Stands in for the server side of IRightsApi: answers GetRightsSetting, counts the calls.</summary>
        public class RightsApiStub : DispatchProxy
        {
            /// <summary>
            /// Static because DispatchProxy creates the stub instance itself; the test sets the
            /// answer and reads the count through these fields.
            /// </summary>
            public static RightsSettings Answer;
            public static int Calls;

            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                // Any other IRightsApi call is unexpected here and fails the test with its method
                // name.
                if (targetMethod.Name != nameof(IRightsApi.GetRightsSetting))
                    throw new InvalidOperationException(targetMethod.Name);
                Calls++;
                return Answer;
            }
        }

        private sealed class StubProxyFactory : IProxyFactory
        {
            public object CreateProxy(Type interfaceType, ICommunicationChannel channel, bool nonBlocking)
                => UnityBase.Resolve<IServerRemoteCallTable>().GetProxy(interfaceType, null);
        }

        [Fact]
        public void SessionRights_AreAskedFromTheServerOncePerToken()
        {
            var container = new UnityContainer();
            container.RegisterInstance<IServerRemoteCallTable>(new CyroTix.Tests.Part021.OneProxyTable(DispatchProxy.Create<IRightsApi, RightsApiStub>()));
            container.RegisterInstance<IProxyFactory>(new StubProxyFactory());
            // One client factory for the container's lifetime, so every resolve gets the same
            // instance.
            container.RegisterType<IRightsSettingsFactory, RightsSettingsFactoryClient>(new ContainerControlledLifetimeManager());
            UnityBase.Reinit(container);
            try
            {
                CallableFactory.Server = null;
                RightsSettings.ClearCache();
                // Reset because the fields are static and would keep values from earlier runs.
                RightsApiStub.Calls = 0;
                // View right on table 126 and the role Planner; the other arguments are an empty
                // set or null.
                RightsApiStub.Answer = new RightsSettings(new HashSet<int>(), new Dictionary<int, TableRights> { { 126, TableRights.View } },
                    null, null, null, new[] { "Planner" }, null);
                var token = new SecurityToken("planner", "inst15", 1, "de-DE", "DEF", TokenSource.Mobile, TokenType.User, "de", "de-DE",
                    LHCurrencies.SwissFrancs, LHCurrencies.SwissFrancs, "1");

                var settings = RightsSettings.GetRightSettings(token);

                Assert.Same(RightsApiStub.Answer, settings);
                Assert.True(settings.CheckTableRight(TableRights.View, 126));
                Assert.True(settings.CheckRole("Planner"));
                // A second lookup for the same token returns the cached object, and the server is
                // not asked a second time.
                Assert.Same(settings, RightsSettings.GetRightSettings(token));
                Assert.Equal(1, RightsApiStub.Calls);
            }
            finally
            {
                RightsSettings.ClearCache();
                // CallableFactory keeps the first proxy factory it resolved: drop the stub for later tests.
                typeof(CallableFactory).GetField("_proxyFactory", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
                UnityBase.Reinit();
            }
        }
    }
}
