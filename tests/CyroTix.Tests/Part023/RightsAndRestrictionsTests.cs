using System.Collections.Generic;
using CyroTix.Framework.Currency;
using CyroTix.Framework.Session;
using CyroTix.Framework.Unity;
using CyroTix.Toolkit.Session;
using Unity;
using Unity.Lifetime;
using Xunit;

namespace CyroTix.Tests.Part023
{
    /// <summary>
    /// Tests in this collection share UnityBase.Container and must not run in parallel.
    /// </summary>
    [Collection("Part008 UnityBase")]
    public class RightsAndRestrictionsTests
    {
        private sealed class Option : IRestrictionOption
        {
            public Option(string description) { Description = description; }
            public string Description { get; }
        }

        private sealed class CountingFactory : IRightsSettingsFactory
        {
            public int Calls;
            public RightsSettings Settings;

            public RightsSettings CreateRightsSettings(SecurityToken securityToken)
            {
                Calls++;
                return Settings;
            }
        }

        private readonly CountingFactory _factory = new CountingFactory();

        public RightsAndRestrictionsTests()
        {
            // The container outlives each test instance, so the culture settings are registered
            // only once.
            if (!UnityBase.Container.IsRegistered<ICultureSettings>())
                UnityBase.Container.RegisterType<ICultureSettings, IgnoreCultureSettings>(new ContainerControlledLifetimeManager());
            // Each test registers its own counting factory and clears the cache, so settings
            // cached by an earlier test are not returned in place of this factory's.
            UnityBase.Container.RegisterInstance<IRightsSettingsFactory>(_factory);
            RightsSettings.ClearCache();
        }

        private static SecurityToken NewToken(string user)
        {
            return new SecurityToken(user, "inst23", 7, "de-DE", "DEF", TokenSource.Mobile, TokenType.User, "de", "de-DE",
                LHCurrencies.SwissFrancs, LHCurrencies.SwissFrancs, "1");
        }

        /// <summary>
        /// The fixture grants view and insert on table 126, read-only on field 12 of it, mandator 3
        /// and the role Planner.
        /// </summary>
        private static RightsSettings Settings(HashSet<int> global = null, RestrictionSet restrictions = null)
        {
            return new RightsSettings(
                global ?? new HashSet<int>(),
                new Dictionary<int, TableRights> { { 126, TableRights.View | TableRights.Insert } },
                new Dictionary<int, Dictionary<int, FieldRights>> { { 126, new Dictionary<int, FieldRights> { { 12, FieldRights.Read } } } },
                new Dictionary<int, string> { { 3, "Client 3" } },
                new Dictionary<string, ClientGroup>(),
                new[] { "Planner" },
                restrictions);
        }

        [Fact]
        public void RestrictionOptions_ComeFromTheSessionsRights_OverwriteAndResetSwapThem()
        {
            var own = new RestrictionSet(new[] { new Option("own") });
            _factory.Settings = Settings(restrictions: own);
            var token = NewToken("restrict");

            Assert.Same(own, RestrictionSet.GetRestrictionOptions(token));
            // The static call and the token's own method return the same instance taken from the
            // session's rights settings.
            Assert.Same(own, token.GetRestrictionOptions());

            var other = new RestrictionSet();
            // An overwrite holds for this token until ResetRestrictions brings back the set from
            // the rights settings.
            RestrictionSet.OverwriteRestrictions(token, other);
            Assert.Same(other, RestrictionSet.GetRestrictionOptions(token));

            RestrictionSet.ResetRestrictions(token);
            Assert.Same(own, RestrictionSet.GetRestrictionOptions(token));
            // A null token gives null instead of throwing.
            Assert.Null(RestrictionSet.GetRestrictionOptions(null));
        }

        [Fact]
        public void RestrictionSet_FromNull_IsEmpty()
        {
            Assert.Empty(new RestrictionSet(null));
        }

        [Fact]
        public void RightsSettings_AreCreatedOncePerToken_UntilTheCacheIsCleared()
        {
            _factory.Settings = Settings();
            var token = NewToken("cached");

            // The second call is served from the cache, so the factory runs once.
            Assert.Same(RightsSettings.GetRightSettings(token), RightsSettings.GetRightSettings(token));
            Assert.Equal(1, _factory.Calls);

            // RemoveToken drops this token's entry and ClearCache drops all entries, and each
            // forces one more factory call.
            RightsSettings.RemoveToken(token);
            RightsSettings.GetRightSettings(token);
            Assert.Equal(2, _factory.Calls);

            RightsSettings.ClearCache();
            RightsSettings.GetRightSettings(token);
            Assert.Equal(3, _factory.Calls);
        }

        [Fact]
        public void TableRights_NeedAllRequestedFlags()
        {
            var rights = Settings();
            Assert.True(rights.CheckTableRight(TableRights.Insert, 126));
            Assert.True(rights.CheckTableRight(TableRights.View | TableRights.Insert, 126));
            // Every requested flag is needed, so the missing Delete fails the pair. A table with
            // no entry grants nothing.
            Assert.False(rights.CheckTableRight(TableRights.View | TableRights.Delete, 126));
            Assert.False(rights.CheckTableRight(TableRights.View, 127));
        }

        [Fact]
        public void FieldRights_RestrictOnlyFieldsWithOwnRights()
        {
            var rights = Settings();
            Assert.True(rights.CheckFieldRight(FieldRights.Read, 126, 12));
            Assert.False(rights.CheckFieldRight(FieldRights.Write, 126, 12));
            // With several requested rights, all of them must be held.
            Assert.False(rights.CheckFieldRights(126, 12, FieldRights.Read, FieldRights.Write));
            // Field 13 has no rights of its own and is therefore not restricted.
            Assert.True(rights.CheckFieldRight(FieldRights.Write, 126, 13));
        }

        [Fact]
        public void GlobalRolesAndMandators_AreChecked_AdministratorHoldsEveryRight()
        {
            var user = Settings(new HashSet<int> { (int)GlobalRights.UseDms });
            Assert.True(user.CheckGlobalRight(GlobalRights.UseDms));
            Assert.False(user.CheckGlobalRight(GlobalRights.ResetPw));
            Assert.True(user.CheckRole("Planner"));
            Assert.False(user.CheckRole("Admin"));
            Assert.True(user.CheckMandatorRight(3));
            Assert.False(user.CheckMandatorRight(4));
            Assert.Equal(new List<int> { 3 }, user.GetMandantorIdList());

            // Administrator overrides every check, even for table 999, which has no entry, and for
            // mandator 4.
            var admin = Settings(new HashSet<int> { (int)GlobalRights.Administrator });
            Assert.True(admin.CheckGlobalRight(GlobalRights.ResetPw));
            Assert.True(admin.CheckTableRight(TableRights.Delete, 999));
            Assert.True(admin.CheckFieldRight(FieldRights.Write, 126, 12));
            Assert.True(admin.CheckMandatorRight(4));
        }
    }
}
