using System.Collections.Generic;
using System.Data;
using System.Linq;
using CyroTix.DbLayer.Lib;
using CyroTix.DbLayer.Lib.Layer;
using CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer;
using CyroTix.DefLib.Access;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Common.Enum;
using CyroTix.DefLib.Core.Db.Impl;
using CyroTix.Framework;
using CyroTix.Framework.Currency;
using CyroTix.Framework.Session;
using CyroTix.Framework.Unity;
using CyroTix.MultiLang;
using CyroTix.Restricts.Exceptions;
using CyroTix.Restricts.FilterOperand.Impl;
using CyroTix.Restricts.FilterOperation;
using CyroTix.Restricts.FilterOperation.Impl;
using CyroTix.Restricts.Option.Impl;
using CyroTix.Restricts.Restriction;
using CyroTix.Restricts.Restriction.Impl;
using CyroTix.Toolkit.License;
using CyroTix.Toolkit.License.Minimal;
using CyroTix.Toolkit.Session;
using Unity;
using Xunit;
using CoreField = CyroTix.DefLib.Core.Db.Field;

namespace CyroTix.Tests.Part014
{
    /// <summary>
    /// The restricting layer of an installation with one table T_OTHER500 (F1000 number, F11 text,
    /// F7901 the template flag).
    /// </summary>
    [Collection("Part008 UnityBase")]
    public class RestrictionTransformerTests
    {
        private const string InstallId = "test014";

        private sealed class TestConfiguration : IDefAccessConfiguration
        {
            public LHCurrencies[] GetSideCurrencies(string installId) => new LHCurrencies[0];
            public LHCurrencies[] GetInstallIdCurrencies(string installId) => new[] { LHCurrencies.Euro };
            public LHCurrencies GetMainCurrency(string installId) => LHCurrencies.Euro;
            public string[] GetInstallIdLangs(string installId) => new[] { "de" };
            public LHLangs GetMainLang(string installId) => LHLangs.German;
        }

        private sealed class NoLicenseGuardFactory : ILicenseGuardFactory
        {
            public ILicenseGuard Create(string installId, ILicense license = null) => MinimalLicenseGuard.Instance;
        }

        /// <summary>
        /// The container is shared by the whole "Part008 UnityBase" collection, so each service is
        /// registered only when it is missing. That keeps whatever another test class already put
        /// there.
        /// </summary>
        public RestrictionTransformerTests()
        {
            if (!UnityBase.Container.IsRegistered<IDefAccessConfiguration>())
                UnityBase.Container.RegisterInstance<IDefAccessConfiguration>(new TestConfiguration());
            if (!UnityBase.Container.IsRegistered<ILicenseGuardFactory>())
                UnityBase.Container.RegisterInstance<ILicenseGuardFactory>(new NoLicenseGuardFactory());
            if (!UnityBase.Container.IsRegistered<ICultureSettings>())
                UnityBase.Container.RegisterType<ICultureSettings, IgnoreCultureSettings>();
            if (!UnityBase.Container.IsRegistered<IDbLayerFactory>())
                UnityBase.Container.RegisterType<IDbLayerFactory, MsSqlDbLayerFactory>();

            // This is the only table in the world: number 500 with fields 1000, 11 and the
            // template flag, whose column names are built as "F" + field number.
            var core = new DefDbOtherBase
            {
                TableNo = 500, DBTable = "T_OTHER500", Name = new MultiLangString("Andere", true),
                Fields = new[] { Field(1000, FieldType.Number), Field(11, FieldType.String), Field((int)FKenns.FlagTemplate, FieldType.Bool) }
            };
            var views = new List<DefLib.Core.View.DefView>
            {
                new DefLib.Core.View.DefView(core) { CardView = new DefLib.Core.View.CardView { CardRanges = new List<DefLib.Core.View.CardRange> { new DefLib.Core.View.CardRange { Name = new MultiLangString("Bereich", true) } } } }
            };
            // Each card view needs at least one card range, and the views are handed out for every
            // name asked for.
            var data = new DataWorld(InstallId, name => views, name => new DefLib.Core.View.Ribbon.Ribbon());
            data.Add(core);
            data.DbDefsLoaded(false);
            // The table is added and the definitions are marked loaded before the world is
            // published under InstallId.
            DefDbWorld.CreateDefDbWorld(InstallId, data.DefDbWorld);
        }

        private static CoreField Field(int fId, FieldType type) =>
            new CoreField { FId = fId, FieldType = type, ColumnName = "F" + fId, Length = 40, Name = new MultiLangString("Feld " + fId, true) };

        /// <summary>
        /// The layer is only run while a session token is bound. Disposing the binding releases it
        /// when run returns or throws.
        /// </summary>
        private static T Bound<T>(System.Func<T> run)
        {
            var token = new SecurityToken("planner", InstallId, 1, "de-DE", "DEF", TokenSource.Mobile, TokenType.User, "de", "de-DE", LHCurrencies.Euro, LHCurrencies.Euro, "1");
            using (token.Bind())
                return run();
        }

        private static RestrictionSet UserOption(FilterOperationAdapter filter) =>
            new RestrictionSet(new List<IRestrictionOption> { new UserRestrictionOption { TargetTablename = "T_OTHER500", Filter = filter } });

        /// <summary>
        /// This is the filter F1000 = 3 on table 500, shared by most tests as the restriction to
        /// apply.
        /// </summary>
        private static readonly RestrictionSet F1000Is3 =
            UserOption(new FilterCompareOperation(new FilterFieldOperand(500, 1000), CompareOperators.Equal, new FilterLiteralOperand(3)));

        /// <summary>
        /// ignoreColumnErrors is handed to the layer. With it set, assignments to undefined columns
        /// are dropped rather than rejected.
        /// </summary>
        private static string Transform(string sql, RestrictionSet options, bool ignoreColumnErrors = false) =>
            Bound(() => new RestrictsDbLayer(InstallId, DbTypes.MsSql, "db", ignoreColumnErrors).Transform(sql, options));

        [Fact]
        public void Select_ReadsTheRestrictedTableThroughAFilteredSubselect()
        {
            // The table placeholder resolves to T_OTHER500 and is replaced by a filtered subselect
            // that takes the table's name. The second case shows that string literals gain the N
            // prefix.
            Assert.Equal("SELECT * FROM (SELECT * FROM T_OTHER500 WHERE (F1000 = 3) )  T_OTHER500",
                Transform("SELECT * FROM #Table(500)#", F1000Is3));
            // an alias stays the subselect's name
            Assert.Equal("SELECT a.F11 FROM T_X x, (SELECT * FROM T_OTHER500 WHERE (F1000 = 3) )  a WHERE a.F11 = N'x'",
                Transform("SELECT a.F11 FROM T_X x, T_OTHER500 a WHERE a.F11 = 'x'", F1000Is3));
        }

        [Fact]
        public void UpdateAndDelete_AndTheFilterToTheirBracketedWhere()
        {
            // The original WHERE is bracketed, so its OR cannot bind across the appended AND
            // filter.
            Assert.Equal("UPDATE T_OTHER500 SET F11 = N'a' WHERE (F11 = N'x' OR F11 = N'y') AND (F1000 = 3)",
                Transform("UPDATE T_OTHER500 SET F11 = 'a' WHERE F11 = 'x' OR F11 = 'y'", F1000Is3));
            // Without a WHERE, the filter alone becomes the WHERE.
            Assert.Equal("DELETE FROM T_OTHER500 WHERE (F1000 = 3)", Transform("DELETE FROM T_OTHER500", F1000Is3));
        }

        [Fact]
        public void StatementsWithUnionGroupOrOrder_AndWithoutOptions_StayAsTheyAre()
        {
            // UNION, ORDER BY and GROUP BY statements come back untouched even on the restricted
            // table, as do statements with an empty set or an unrestricted table.
            Assert.Equal("SELECT F11 FROM T_OTHER500 UNION SELECT F11 FROM T_X", Transform("SELECT F11 FROM T_OTHER500 UNION SELECT F11 FROM T_X", F1000Is3));
            Assert.Equal("SELECT F11 FROM T_OTHER500 ORDER BY F11", Transform("SELECT F11 FROM T_OTHER500 ORDER BY F11", F1000Is3));
            Assert.Equal("SELECT F11 FROM T_OTHER500 GROUP BY F11", Transform("SELECT F11 FROM T_OTHER500 GROUP BY F11", F1000Is3));
            Assert.Equal("SELECT * FROM T_OTHER500", Transform("SELECT * FROM T_OTHER500", new RestrictionSet()));
            Assert.Equal("SELECT * FROM T_X", Transform("SELECT * FROM T_X", F1000Is3));
        }

        [Fact]
        public void TemplateOption_ShowsOnlyTemplatesOrOnlyNonTemplates()
        {
            var show = new RestrictionSet(new List<IRestrictionOption> { new TemplateRestrictionOption(true) });
            var hide = new RestrictionSet(new List<IRestrictionOption> { new TemplateRestrictionOption(false) });
            Assert.Equal("DELETE FROM T_OTHER500 WHERE (F7901 = 1)", Transform("DELETE FROM T_OTHER500", show));
            // Hiding templates counts a NULL flag as a non-template as well as 0.
            Assert.Equal("DELETE FROM T_OTHER500 WHERE ((F7901 = 0 OR F7901 IS NULL ))", Transform("DELETE FROM T_OTHER500", hide));
        }

        [Fact]
        public void IsContained_BecomesAListSearchOnTheColumn()
        {
            var options = UserOption(new FilterCompareOperation(new FilterFieldOperand(500, 11), CompareOperators.IsContained, new FilterLiteralOperand("a,b")));
            var sql = Transform("DELETE FROM T_OTHER500", options);
            // The list is matched with commas on both sides, so "a" cannot hit inside "ab". Only
            // the start and end of the text are asserted.
            Assert.StartsWith("DELETE FROM T_OTHER500 WHERE ((CHARINDEX(',' + F11 + ',', ',' + ", sql);
            Assert.EndsWith(" + ',') - 1) >= 0)", sql);
        }

        [Fact]
        public void ClauseColumnsAndText_OfATable()
        {
            Bound(() =>
            {
                var layer = new RestrictsDbLayer(InstallId, DbTypes.MsSql, "db");
                Assert.Equal("(F1000 = 3)", layer.GetRestrictionClause("T_OTHER500", F1000Is3));
                // A table with no matching option gets an empty clause, not an error.
                Assert.Equal("", layer.GetRestrictionClause("T_X", F1000Is3));
                Assert.Equal(new[] { "F1000" }, layer.GetRestrictedCols("T_OTHER500", F1000Is3));
                Assert.EndsWith("= 3 )", layer.GetRestrictionClauseVerbose("T_OTHER500", F1000Is3));
                return 0;
            });
        }

        [Fact]
        public void IgnoringColumnErrors_DropsAssignmentsToUnknownColumns()
        {
            // Field 77 is not defined on table 500.
            const string sql = "UPDATE #Table(500)# SET #Column(500,11)# = 'a', #Column(500,77)# = 1 WHERE #Column(500,1000)# = 2";
            Assert.Equal("UPDATE T_OTHER500 SET T_OTHER500.F11 = N'a' WHERE T_OTHER500.F1000 = 2", Transform(sql, new RestrictionSet(), true));
            // The restriction clause uses the bare column name, while the transformed placeholders
            // are table-qualified.
            Assert.Equal("UPDATE T_OTHER500 SET T_OTHER500.F11 = N'a' WHERE (T_OTHER500.F1000 = 2) AND (F1000 = 3)", Transform(sql, F1000Is3, true));
            // Without the ignore flag, the undefined column makes the transform throw.
            Assert.ThrowsAny<MetaInformationException>(() => Transform(sql, new RestrictionSet()));
        }

        [Fact]
        public void UserRules_OrRulesFirst_ThenAndRules()
        {
            UserRestriction Rule(int fid, string value, bool and) => new UserRestriction
            {
                RestrictionTarget = new CyroTix.Restricts.Target.Impl.DbTableRestrictionTarget("T_OTHER500"),
                Filter = new FilterCompareOperation(new FilterFieldOperand(500, fid), CompareOperators.Equal, new FilterLiteralOperand(value)),
                IsAndRestriction = and
            };
            // Three rules on one table collapse into a single option. The OR rules are grouped
            // first and then ANDed with the AND rules.
            var set = Bound(() => UserRestriction.CreateRestrictionSetFromUserRestrictions(new List<UserRestriction> { Rule(11, "a", true), Rule(11, "b", false), Rule(1000, "c", false) }));

            var option = Assert.IsType<UserRestrictionOption>(Assert.Single(set));
            // The generated filter keeps column placeholders and plain literals. They are resolved
            // only by a later transform.
            Assert.Equal("(((#ColumnName(500,11)# = 'b') OR (#ColumnName(500,1000)# = 'c')) AND (#ColumnName(500,11)# = 'a'))", option.Filter.GenerateValue());
        }

        [Fact]
        public void ValueCheck_RefusesRowsTheClauseWouldHide()
        {
            var table = new DataTable();
            table.Columns.Add("F1000", typeof(int));
            table.Rows.Add(3);
            // All rows satisfy the clause, so this passes. The row with 4 added next would be
            // hidden by it and is refused.
            RestrictionTransformer.CheckDataTableValues(table, "F1000 = 3", "Feld = 3");
            table.Rows.Add(4);
            // The exception message ends with the readable clause text that was passed in.
            Assert.EndsWith("Feld = 3", Assert.Throws<ValueCheckException>(() => RestrictionTransformer.CheckDataTableValues(table, "F1000 = 3", "Feld = 3")).Message);
        }
    }
}
