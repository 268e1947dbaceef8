using System;
using System.Collections.Generic;
using CyroTix.Framework.Session;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Tests.Part008;
using CyroTix.Tests.Server;
using Xunit;

namespace CyroTix.Tests.Part020
{
    /// <summary>
    /// The UI configurations (T_USERSETTINGS) of the demo installation, behind the licence check. A configuration of
    /// more than 102400 characters counts as broken.
    /// </summary>
    [Collection(UnityCollection.Name)]
    public sealed class UiConfigApiDemoTests
    {
        /// <summary>
        /// 102401 characters is one above the 102400 limit.
        /// </summary>
        private static readonly string Oversized = new string('x', 102401);

        [Fact]
        public void OversizedConfiguration_IsDeletedWhenLoaded()
        {
            using (var server = new DemoServer())
            try
            {
                SecurityToken.ClientToken = server.SignIn();
                var config = server.Call<IUiConfigApi>();
                config.ConfigurationSave("PC1", "Grid", Oversized, "Orders", true, 0, true);

                // The save itself is accepted; the load returns null and removes the entry, so it
                // no longer exists afterwards.
                Assert.Null(config.ConfigurationLoad("PC1", "Grid", "Orders", true, 0, true));
                Assert.False(config.ConfigurationExist("PC1", "Grid", "Orders", true, 0, true));
            }
            finally
            {
                SecurityToken.ClientToken = null;
            }
        }

        [Fact]
        public void SaveForAllUsers_SkipsAnOversizedConfiguration_AndSavesTheNext()
        {
            using (var server = new DemoServer())
            try
            {
                SecurityToken.ClientToken = server.SignIn();
                var config = server.Call<IUiConfigApi>();
                // Fresh keys keep configurations from earlier runs out of the loaded set.
                string first = Guid.NewGuid().ToString(), second = Guid.NewGuid().ToString();
                // The oversized entry is skipped without stopping the loop, so the second one is
                // still saved.
                config.ConfigurationSaveForAllUser("PC1", new Dictionary<string, string> { { first, Oversized }, { second, "<grid/>" } },
                    new Dictionary<string, string> { { first, "Grid" }, { second, "Grid" } }, "Orders", 0, true);

                var saved = config.ConfigurationLoadForAllUsers("PC1", "Grid", "Orders", 0, true);
                Assert.Equal("<grid/>", saved[second]);
                Assert.False(saved.ContainsKey(first));
            }
            finally
            {
                SecurityToken.ClientToken = null;
            }
        }
    }
}
