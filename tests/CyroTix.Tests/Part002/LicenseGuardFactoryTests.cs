using System;
using System.Reflection;
using CyroTix.Db.Connection.License;
using CyroTix.Framework.Unity;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Channel;
using CyroTix.Toolkit.License.Minimal;
using Unity;
using Xunit;

namespace CyroTix.Tests.Part002
{
    /// <summary>
    /// LicenseGuardFactory without a licence: the installation's licence comes from IAdminApi, and none gives the minimal guard.
    /// </summary>
    [Collection("Part008 UnityBase")]
    public class LicenseGuardFactoryTests
    {
        /// <summary>Stands in for IAdminApi: the installation has no licence.</summary>
        public class NoLicenseAdminApi : DispatchProxy
        {
            /// <summary>
            /// Static because DispatchProxy creates the instance; the test reads the requested
            /// install id from here.
            /// </summary>
            public static string AskedFor;

            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                // Any call other than GetLicense fails, so the test shows that the factory only
                // asks for the licence.
                if (targetMethod.Name != nameof(IAdminApi.GetLicense))
                    throw new InvalidOperationException(targetMethod.Name);
                AskedFor = (string)args[0];
                return null;
            }
        }

        private sealed class ProxyFactory : IProxyFactory
        {
            /// <summary>
            /// Only an IAdminApi proxy can be created here; asking for any other interface fails
            /// the test.
            /// </summary>
            public object CreateProxy(Type interfaceType, ICommunicationChannel channel, bool nonBlocking)
                => interfaceType == typeof(IAdminApi) ? DispatchProxy.Create<IAdminApi, NoLicenseAdminApi>() : throw new InvalidOperationException(interfaceType.Name);
        }

        /// <summary>
        /// Swaps in a Unity container with the ProxyFactory above and clears CallableFactory's
        /// Server and cached proxy factory. The finally restores all three for the other tests in
        /// the collection.
        /// </summary>
        private static void Run(Action test)
        {
            var container = new UnityContainer();
            container.RegisterInstance<IProxyFactory>(new ProxyFactory());
            UnityBase.Reinit(container);
            // Set to null through reflection before and after the test, so a proxy factory from
            // another container is not reused.
            var field = typeof(CallableFactory).GetField("_proxyFactory", BindingFlags.NonPublic | BindingFlags.Static);
            var server = CallableFactory.Server;
            try
            {
                CallableFactory.Server = null;
                field.SetValue(null, null);
                test();
            }
            finally
            {
                field.SetValue(null, null);
                CallableFactory.Server = server;
                UnityBase.Reinit();
            }
        }

        [Fact]
        public void InstallationWithoutLicence_GetsTheMinimalGuard()
        {
            Run(() =>
            {
                // With no licence from IAdminApi, Create asks for one under the given install id
                // and falls back to the MinimalLicenseGuard singleton.
                var guard = new LicenseGuardFactory().Create("test002");

                Assert.Same(MinimalLicenseGuard.Instance, guard);
                Assert.Equal("test002", NoLicenseAdminApi.AskedFor);
                // The minimal guard does not license the mobile client.
                Assert.False(guard.FeatureLicensed(Toolkit.License.FeatureEnum.MobileClient));
            });
        }

        [Fact]
        public void LicenceOfNoKnownModel_GetsTheMinimalGuard()
        {
            // MinimalLicense has no guard of its own model, so the same minimal guard singleton
            // comes back.
            Assert.Same(MinimalLicenseGuard.Instance, new LicenseGuardFactory().Create("test002", MinimalLicense.Instance));
        }

        [Fact]
        public void NoInstallIdAnywhere_IsRefused()
        {
            // A null install id throws ArgumentException even when a licence is passed.
            Assert.Throws<ArgumentException>(() => new LicenseGuardFactory().Create(null, MinimalLicense.Instance));
        }
    }
}
