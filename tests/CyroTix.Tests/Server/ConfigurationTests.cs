/*
 * Tests the demo installation's settings end to end. Each test starts a fresh DemoServer and signs
 * in so that this thread's calls carry the session. One test reads the session's filtered ribbon
 * through the app's HTTP proxy. The other saves a setting through the server-side configuration
 * API and reads it back through the rights proxy.
 */
using System.Collections.Generic;
using System.Linq;
using CyroTix.DefLib.Core.View.Ribbon.Impl;
using CyroTix.Framework.Unity;
using CyroTix.Server.Configuration.Lib.AppCommunication;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Tests.Part008;
using Xunit;

namespace CyroTix.Tests.Server
{
    /// <summary>
    /// The installation's settings (IConfigurationApi) through the in-process server behind the licence check.
    /// </summary>
    [Collection(UnityCollection.Name)]
    public sealed class ConfigurationTests
    {
        [Fact]
        public void AfterSignIn_TheAppsDefManagerGetsTheFilteredRibbon()
        {
            using (var server = new DemoServer())
            {
                server.SignIn();

                // MobileDefManager's ribbon request: the session's rights, built with the installation's settings
                var ribbon = server.Call<IDefReaderApi>().ReadViewRibbonFiltered(DemoServer.InstallId, "def");

                // Groups are flattened tab by tab in order, so this pins both which tables appear
                // and their sequence.
                Assert.Equal(new[] { 110, 111 }, ribbon.RibbonTabs.SelectMany(t => t.RibbonGroups).Cast<RibbonGroupObject>().Select(g => g.TableNo));
            }
        }

        [Fact]
        public void ASavedSetting_IsReadBackThroughTheSettingsManager()
        {
            using (var server = new DemoServer())
            {
                server.SignIn();
                var rights = server.Call<IRightsApi>();
                // The baseline of 0 shows that the later 8 comes from the save below.
                Assert.Equal(0, rights.PasswordGuideLineOptions(DemoServer.InstallId).MinLength);

                // the server's own IConfigurationApi: a session of the app may not save settings (data management only)
                var configuration = UnityBase.Resolve<IConfigurationApi>();
                var lang = UnityBase.Resolve<IAdminApi>().GetMainLanguage(DemoServer.InstallId);
                // The settings are keyed by the installation's main language, read just above.
                configuration.FindChangesAndSave(DemoServer.InstallId, new Dictionary<MultiLang.LHLangs, Dictionary<string, string>>
                {
                    { lang, new Dictionary<string, string> { { "0/Security.RightsManagement.MinimumPasswordLength", "8" } } }
                }, new List<string>());
                // The re-read below depends on this cache being cleared after the save.
                configuration.ClearSvoAccessManagerCache(DemoServer.InstallId);

                Assert.Equal(8, rights.PasswordGuideLineOptions(DemoServer.InstallId).MinLength);
            }
        }
    }
}
