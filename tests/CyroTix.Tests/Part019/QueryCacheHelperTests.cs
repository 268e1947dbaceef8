using System;
using System.Runtime.Serialization;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Framework.Currency;
using CyroTix.Framework.Session;
using CyroTix.Framework.Unity;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.DbLayer.Api.Lib.Cache;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Tests.Part008;
using Unity;
using Unity.Lifetime;
using Xunit;

namespace CyroTix.Tests.Part019
{
    /// <summary>
    /// Tests in this collection run one after another, since they share and change the global Unity
    /// container.
    /// </summary>
    [Collection(UnityCollection.Name)]
    public class QueryCacheHelperTests
    {
        /// <summary>
        /// Registers the culture settings only when missing, so a registration another test in the
        /// collection made is kept.
        /// </summary>
        public QueryCacheHelperTests()
        {
            // Binding a token needs the culture settings that the start registers.
            if (!UnityBase.Container.IsRegistered<ICultureSettings>())
                UnityBase.Container.RegisterType<ICultureSettings, IgnoreCultureSettings>(new ContainerControlledLifetimeManager());
        }

        [Fact]
        public void IsArg_ReturnsTheSingleArgOnAWantedField()
        {
            var arg = new FIdArg(FKenns.UniqueId, Guid.NewGuid());
            var values = new SqlArgSet { arg };

            // With no where text and exactly one argument on a wanted field, IsArg returns that
            // same argument instance.
            Assert.Same(arg, QueryCacheHelper.IsArg(null, values, FKenns.TransId, FKenns.UniqueId));
        }

        [Fact]
        public void IsArg_RefusesWhereTextOtherFieldsAndSeveralArgs()
        {
            var arg = new FIdArg(FKenns.UniqueId, Guid.NewGuid());

            // Each case yields null: a where text, a field not asked for, two arguments, or no
            // argument set at all.
            Assert.Null(QueryCacheHelper.IsArg("x = 1", new SqlArgSet { arg }, FKenns.UniqueId));
            Assert.Null(QueryCacheHelper.IsArg(null, new SqlArgSet { arg }, FKenns.TransId));
            Assert.Null(QueryCacheHelper.IsArg(null, new SqlArgSet { arg, new FIdArg(FKenns.TransId, 1) }, FKenns.UniqueId));
            Assert.Null(QueryCacheHelper.IsArg(null, null, FKenns.UniqueId));
        }

        [Fact]
        public void GuidFromObject_AcceptsGuidAndItsText_ElseEmpty()
        {
            var g = Guid.NewGuid();

            // A Guid and its string form both come back as the Guid; other text and other types
            // give Guid.Empty.
            Assert.Equal(g, QueryCacheHelper.GuidFromObject(g));
            Assert.Equal(g, QueryCacheHelper.GuidFromObject(g.ToString()));
            Assert.Equal(Guid.Empty, QueryCacheHelper.GuidFromObject("no guid"));
            Assert.Equal(Guid.Empty, QueryCacheHelper.GuidFromObject(42));
        }

        [Fact]
        public void DeletionContainer_KeepsItsFlagsThroughSerialization()
        {
            var source = new DeletionContainer { Deletion = true, Locked = true };
            // Round trip through GetObjectData and the serialization constructor, the way a
            // formatter would do it.
            var info = new SerializationInfo(typeof(DeletionContainer), new FormatterConverter());
            source.GetObjectData(info, new StreamingContext());

            var copy = new DeletionContainer(info, new StreamingContext());

            Assert.True(copy.Deletion);
            Assert.True(copy.Locked);
            // Only Deletion and Locked were set on the source, so the other members must come back
            // at their defaults.
            Assert.False(copy.Deleting);
            Assert.False(copy.Created);
            Assert.Null(copy.Record);
        }

        [Fact]
        public void QueryCacheDictionary_FullSessionCacheStillTakesANewValueForAKeyItHolds()
        {
            // Replace and GetOrNull run inside a bound token, so the values belong to that
            // session.
            var cache = new QueryCacheDictionary<int, string>("test", 1, 100000L, 5000L);
            using (new SecurityToken("anna", "inst1", 7, "de-AT", "DEF", TokenSource.Mobile, TokenType.User, "de", "de-AT",
                       LHCurrencies.Euro, LHCurrencies.Euro, "12").Bind())
            {
                cache.Replace(null, null, 1, "old");
                // The key is already held, so this second Replace has to overwrite it rather than
                // be refused because the cache is full.
                cache.Replace(null, null, 1, "new");

                Assert.Equal("new", cache.GetOrNull(null, null, 1));
            }
        }
    }
}
