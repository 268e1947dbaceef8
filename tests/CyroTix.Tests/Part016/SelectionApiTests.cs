/*
 * Runs the selection API against a started demo server and its signed-in user, using the demo
 * installation's stored selection over devices. One test replaces the rights factory in the global
 * container after sign-in and clears the rights cache before and after. The wrapper then sees a
 * token that can view tables 110, 111, 112 and 114 but not 113, and the test checks which joinable
 * tables SelectionViewWrapper offers. The other tests call ISelectionApi through the server for
 * the selection's name, its main-table info and the favourite list, then page through its result
 * and narrow it with search words.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.Framework.Session;
using CyroTix.Framework.Unity;
using CyroTix.Selection.Common.Components;
using CyroTix.Selection.Common.Data;
using CyroTix.Selection.Common.Server;
using CyroTix.Selection.Common.Wrappers;
using CyroTix.Tests.Part008;
using CyroTix.Tests.Server;
using CyroTix.Toolkit.Session;
using Unity;
using Xunit;

namespace CyroTix.Tests.Part016
{
    /// <summary>
    /// The demo installation's selection over its devices (Selections/bfc2e3b4-....xml in its data path), through the
    /// started server behind the licence check, as the selection page and the service coordinator ask for it.
    /// </summary>
    [Collection(UnityCollection.Name)]
    public sealed class SelectionApiTests
    {
        /// <summary>
        /// Id of the demo installation's stored selection, used to ask for its name, info and
        /// result and to match the favourite.
        /// </summary>
        private static readonly Guid DemoSelection = new Guid("bfc2e3b4-c243-45aa-bd36-cbcf7dd84a45");

        /// <summary>Views the demo's tables except its sub-transaction table 113 (parent 111, child 114).</summary>
        private sealed class RightsWithout113 : IRightsSettingsFactory
        {
            /// <summary>
            /// Only tables 110, 111, 112 and 114 get View; the other arguments are null.
            /// </summary>
            public RightsSettings CreateRightsSettings(SecurityToken securityToken) => new RightsSettings(null,
                new[] { 110, 111, 112, 114 }.ToDictionary(t => t, t => TableRights.View), null, null, null, null, null);
        }

        [Fact]
        public void Transaction_OffersNoSubTransactionWhoseOwnTableIsNotReadable_NorUpperOnesWithoutAParent()
        {
            using (var server = new DemoServer())
            {
                var token = server.SignIn();
                // Registered after sign-in and followed by ClearCache, so rights cached for the
                // token earlier are not reused.
                UnityBase.Container.RegisterInstance<IRightsSettingsFactory>(new RightsWithout113());
                RightsSettings.ClearCache();
                try
                {
                    using (token.Bind())
                    {
                        // Table 112 opened under parent 110.
                        var trans = new SelectionViewWrapper(112, new SelectionViewWrapper(110));

                        Assert.DoesNotContain(trans.JoinTables, t => t.TblNr == 113);
                        // A transaction shown as top-level table has no parent to offer upper transactions of.
                        Assert.Empty(new SelectionViewWrapper(112).JoinTables);
                    }
                }
                finally
                {
                    // Cleared again so later tests do not get the restricted rights.
                    RightsSettings.ClearCache();
                }
            }
        }

        [Fact]
        public void DemoSelection_NameInfoAndFavourite()
        {
            using (var server = new DemoServer())
            {
                server.SignIn();
                var api = server.Call<ISelectionApi>();

                Assert.Equal("Alle Geräte", api.GetSelectionName(DemoSelection));
                Assert.Equal(new SelectionComponentTypeInfo(110, 0), api.GetSelectionInfo(DemoSelection));
                // The signed-in user has exactly one favourite, the demo selection, with 110 as
                // main table.
                var favourite = Assert.Single(api.LoadFavorites(null, false, false));
                Assert.Equal(DemoSelection, favourite.SelId);
                Assert.Equal("Alle Geräte", favourite.Name);
                Assert.Equal(110, favourite.MainTable);
            }
        }
    
        [Fact]
        public void DemoSelection_ResultPageByPage_AndFilteredByTheSearchWords()
        {
            using (var server = new DemoServer())
            {
                server.SignIn();
                var api = server.Call<ISelectionApi>();

                // as the selection page asks: the first page, then the next from the rows it has
                var first = api.GetSelectionResult(DemoSelection, new PagingSettings(10000, 0) { PageSize = 2 }, null);
                // TotalRecords counts all three rows even though the page holds only two.
                Assert.Equal(3, first.TotalRecords);
                Assert.Equal(new SelectionComponentTypeInfo(110, 0), first.SelectionComponentTypeInfo);
                var numbers = first.DataTableSurrogate.GetColumnByName("110_0_0_0_0_5");
                Assert.Equal(new object[] { "G-001", "G-002" }, new[] { numbers[0], numbers[1] });
                // the unique id column the page opens a record by, hidden
                var uniqueId = first.Fieldmap.Single(e => e.FId == 999);
                Assert.True(uniqueId.IsUnvisible);
                Assert.Equal(new Guid("20000000-0000-0000-0000-000000000001"), Guid.Parse(first.DataTableSurrogate.GetColumnByName(uniqueId.ColumnName)[0].ToString()));

                // Skip 2 with a page of 30 leaves the one remaining row of the three.
                var next = api.GetSelectionResult(DemoSelection, new PagingSettings(10000, 0) { PageSize = 30, Skip = 2 }, null);
                Assert.Equal(1, next.DataTableSurrogate.RecordCount);
                Assert.Equal("G-003", next.DataTableSurrogate.GetColumnByName("110_0_0_0_0_5")[0]);

                // With these search words only one of the three rows remains.
                var filtered = api.GetSelectionResult(DemoSelection, new PagingSettings(10000, 0) { PageSize = 30 }, new List<string> { "halle", "pumpe" });
                Assert.Equal(1, filtered.TotalRecords);
                Assert.Equal("G-001", filtered.DataTableSurrogate.GetColumnByName("110_0_0_0_0_5")[0]);
            }
        }
    }
}
