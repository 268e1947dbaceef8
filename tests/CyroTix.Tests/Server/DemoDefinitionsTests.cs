using System.Data;
using System.IO;
using System.Linq;
using CyroTix.Db.Connectionlib.Pool;
using CyroTix.Db.Connectionlib.RecordSet.DataSet;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.DefLib.Access.View;
using CyroTix.DefLib.Access.View.Impl;
using CyroTix.DefLib.Access.View.Mobile;
using CyroTix.DefLib.Core.Db.Impl;
using CyroTix.Framework.Unity;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Tests.Part008;
using Xunit;

namespace CyroTix.Tests.Server
{
    /// <summary>
    /// The demo installation's definitions (data/DEMO/defx) after sign-in, through the in-process server behind the
    /// licence check.
    /// </summary>
    [Collection(UnityCollection.Name)]
    public sealed class DemoDefinitionsTests
    {
        [Fact]
        public void AfterSignIn_ThePreloadFindsTheWorld_TheDeviceCard_AndTheCategoryEntries()
        {
            using (var server = new DemoServer())
            {
                var token = server.SignIn();

                // what the app's def manager asks the server for, over the app's channel
                var reader = server.Call<IDefReaderApi>();
                Assert.Contains(reader.ReadDefDbs(DemoServer.InstallId), d => d.TableNo == 110 && d is DefDbObjectBase);
                var deviceView = reader.ReadDefViews(DemoServer.InstallId, "def").Single(v => v.TableNo == 110);
                Assert.Equal(new[] { 5, 12, 8001, 8002, 8003 }, deviceView.MobileView.MobileElements.OfType<DefLib.Core.View.Mobile.MobileField>().Select(f => f.FId));
                // the marker of the definitions' version, written in the definition folder on the first call
                Assert.Equal(reader.ReadDefGuid(DemoServer.InstallId, true), reader.ReadDefGuid(DemoServer.InstallId, true));

                // LoadHelper.Preload: the def world of the session
                using (token.Bind())
                {
                    var world = DefViewWorld.CreateDefViewWorld();
                    var card = world.Objects(110);
                    Assert.Equal(new[] { 5, 12, 8001, 8002, 8003 }, card.MobileView.Fields.OfType<MobileField>().Select(f => f.Field.FId));
                    Assert.Equal(111, card.DefDb.FieldsFId(8003).Catalog.TableNo);
                    Assert.Contains(((CardViewObjCat)card.CardView).CardTabs, t => t.CardTabBase.TransTableNo == 112);
                    Assert.NotNull(world.Catalogs(111));

                    // the catalog's entries, read by the server's SQL layer from the table and column it names from the
                    // catalog's definition
                    var entries = ((DataSet)DbConnectionPool.Pool(DemoServer.InstallId).ExecuteQuery<DataSetRecordSet>(
                        new Statement("SELECT #Column(111,5)# FROM #Table(111)# ORDER BY #Column(111,5)#"), true, false)).Tables[0];
                    Assert.Equal(new[] { "MOTOR", "PUMPE", "VENTIL" }, entries.Rows.Cast<DataRow>().Select(r => (string)r[0]));
                }
            }
        }

        [Fact]
        public void DefDbFileHash_ChangesWhenADefinitionFileChanges()
        {
            using (var server = new DemoServer())
            {
                // the server's own IAdminApi: a session of the app may not ask for the hash (data management only)
                var admin = UnityBase.Resolve<IAdminApi>();
                var before = admin.GetDefDbFileHash(DemoServer.InstallId);
                var file = Path.Combine(server.DataPath, "defx", "db", "111.defdb");
                var text = File.ReadAllText(file);
                try
                {
                    File.WriteAllText(file, text.Replace("<De>Kategorien</De>", "<De>Warengruppen</De>"));
                    Assert.NotEqual(before, admin.GetDefDbFileHash(DemoServer.InstallId));
                }
                finally
                {
                    File.WriteAllText(file, text);
                }
                Assert.Equal(before, admin.GetDefDbFileHash(DemoServer.InstallId));
            }
        }
    }
}
