using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.Db.Connection.SqlWhereContexts;
using CyroTix.Server.VfmApi.Lib;
using CyroTix.Server.VfmApi.Lib.Model;
using CyroTix.Tests.Part008;
using CyroTix.Tests.Server;
using CyroTix.Toolkit.Serialization;
using Xunit;

namespace CyroTix.Tests.Part022
{
    /// <summary>
    /// The searches of the app (card search, a catalog field's search, the global search) over the demo installation's
    /// records (devices 110, categories 111; the device G-101 of client 2 is never found by client 1's admin), through the
    /// started server behind the licence check.
    /// </summary>
    [Collection(UnityCollection.Name)]
    public sealed class SearchApiTests
    {
        private static object[] Column(DataTableSurrogate result, int index) =>
            Enumerable.Range(0, result.RecordCount).Select(row => result.GetValue(row, index)).ToArray();

        [Fact]
        public void CardSearch_FindsADeviceByPartOfItsName_AndNothingForANameNoDeviceHas()
        {
            using (var server = new DemoServer())
            {
                server.SignIn();
                var api = server.Call<ISearchApi>();

                // as SearchHelper.CardSearch asks: column 0 the unique id, then the search view's fields (number, name)
                var found = api.Search(new SearchContext(110), "pumpe", 100, null, false, "");
                Assert.Equal(1, found.RecordCount);
                Assert.Equal(new Guid("20000000-0000-0000-0000-000000000001"), Guid.Parse(found.GetValue(0, 0).ToString()));
                Assert.Equal(new object[] { "G-001", "Kreiselpumpe Halle 1" }, new[] { found.GetValue(0, 1), found.GetValue(0, 2) });

                Assert.Equal(0, api.Search(new SearchContext(110), "Gabelstapler", 100, null, false, "").RecordCount);
            }
        }

        [Fact]
        public void CardSearch_EveryWordMustMatch_StarListsAllInOrderUpToTheNumberAsked()
        {
            using (var server = new DemoServer())
            {
                server.SignIn();
                var api = server.Call<ISearchApi>();

                Assert.Equal(new object[] { "G-002" }, Column(api.Search(new SearchContext(110), "band motor", 100, null, false, ""), 1));
                Assert.Equal(0, api.Search(new SearchContext(110), "band pumpe", 100, null, false, "").RecordCount);
                // "*" (the app's empty search) lists the devices by their first search field
                Assert.Equal(new object[] { "G-001", "G-002", "G-003" }, Column(api.Search(new SearchContext(110), "*", 100, null, false, ""), 1));
                Assert.Equal(new object[] { "G-001", "G-002" }, Column(api.Search(new SearchContext(110), "*", 2, null, false, ""), 1));
            }
        }

        [Fact]
        public void TransSearch_UnderOneDevice_ListsItsMaintenances()
        {
            using (var server = new DemoServer())
            {
                server.SignIn();

                // as SearchHelper.CardSearch filters a trans table: the parent's table (field 4) and key (field 1)
                var filter = new Dictionary<SearchTableAndField, string>
                {
                    [new SearchTableAndField(112, 4)] = "110",
                    [new SearchTableAndField(112, 1)] = "20000000-0000-0000-0000-000000000001"
                };
                Assert.Equal(new object[] { "W-001", "W-002" }, Column(server.Call<ISearchApi>().Search(new SearchContext(112), "*", 100, filter, false, ""), 1));
                filter[new SearchTableAndField(112, 1)] = "20000000-0000-0000-0000-000000000002";
                Assert.Equal(0, server.Call<ISearchApi>().Search(new SearchContext(112), "*", 100, filter, false, "").RecordCount);
            }
        }

        [Fact]
        public void CatalogSearch_OfAFieldWithoutCatalog_IsRefused()
        {
            using (var server = new DemoServer())
            {
                server.SignIn();

                // the name field 12 of the devices has no catalog (SearchContext.CatalogFilter)
                Assert.Throws<ArgumentException>(() => server.Call<ISearchApi>().SearchCatalog(110, 12, "x", 100));
            }
        }

        [Fact]
        public void CatalogSearch_OfTheDevicesCategoryField_FindsTheCategory()
        {
            using (var server = new DemoServer())
            {
                server.SignIn();

                // the category field 8003 of the devices: the catalog 111 on its catalog view's fields (code, name)
                var found = server.Call<ISearchApi>().SearchCatalog(110, 8003, "ventil", 100);

                Assert.Equal(1, found.RecordCount);
                Assert.Equal(new object[] { "VENTIL", "Ventil" }, new[] { found.GetValue(0, 1), found.GetValue(0, 2) });
            }
        }

        [Fact]
        public void GlobalSearch_FindsTheRecordsOfTheKindsAsked()
        {
            using (var server = new DemoServer())
            {
                server.SignIn();
                var api = server.Call<ISearchApi>();

                // "motor": the device G-002 (an object) and the category MOTOR (a catalog)
                var all = api.GlobalSearchMobile("motor", true, true, true, 10);
                Assert.Equal(new object[] { 110, 111 }, Column(all, 1));
                Assert.Equal(new object[] { "G-002", "MOTOR" }, Column(all, 4));
                Assert.Equal(new Guid("20000000-0000-0000-0000-000000000002"), Guid.Parse(all.GetValue(0, 0).ToString()));

                Assert.Equal(new object[] { 111 }, Column(api.GlobalSearchMobile("motor", false, true, true, 10), 1));
                Assert.Equal(new object[] { 110 }, Column(api.GlobalSearchMobile("motor", true, true, true, 1), 1));
            }
        }
    }
}
