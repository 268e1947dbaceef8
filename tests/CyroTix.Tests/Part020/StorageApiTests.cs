using System;
using CyroTix.Framework.Currency;
using CyroTix.Framework.Session;
using CyroTix.Framework.Unity;
using CyroTix.Server.DbLayer.Lib.ApiAdapter;
using Unity;
using Xunit;

namespace CyroTix.Tests.Part020
{
    /// <summary>
    /// Shares a collection with the other tests that swap the global container, so they never run
    /// at the same time.
    /// </summary>
    [Collection("Part008 UnityBase")]
    public class StorageApiTests
    {
        /// <summary>
        /// Runs the test on a fresh container holding only the culture settings, with a token for
        /// the given installation bound. Reinit in finally restores the default container for the
        /// tests that follow.
        /// </summary>
        private static void WithInstall(string installId, Action test)
        {
            var container = new UnityContainer();
            container.RegisterType<ICultureSettings, IgnoreCultureSettings>();
            UnityBase.Reinit(container);
            var token = new SecurityToken("planner", installId, 1, "de-DE", "DEF", TokenSource.System, TokenType.User, "de", "de-DE",
                LHCurrencies.Euro, LHCurrencies.Euro, "1");
            try
            {
                using (token.Bind())
                    test();
            }
            finally
            {
                UnityBase.Reinit();
            }
        }

        [Fact]
        public void MemoryValue_IsReadBackPerPackageAndInstallation()
        {
            WithInstall("test020a", () =>
            {
                Assert.True(StorageApi.Instance.StoreMemoryCacheValue(null, "counter", 7, "abc"));
                Assert.Equal("abc", StorageApi.Instance.RetrieveValue(null, "counter", 7));
            });
            // Same key and number under a second installation finds nothing, so memory values are
            // kept apart per installation.
            WithInstall("test020b", () =>
                Assert.False(CyroTix.Server.DbLayer.ApiAdapter.StorageMemoryCache.ReadFromCache(7, "counter", out _)));
        }

        [Fact]
        public void UnreadableStoredValue_GivesNull()
        {
            // Text that is not JSON gives null instead of an exception.
            Assert.Null(StorageApi.DeserializeValue("not json"));
        }
    }
}
