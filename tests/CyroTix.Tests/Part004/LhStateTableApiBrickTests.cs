/*
 * Tests LhStateTableApi as the mobile brick table sees it and as called directly.
 * ResolveFunctionNameToExecutionInfos turns a brick name into a tuple whose Item1 is the scripting
 * interface, Item2 the implementing class and Item3 the MethodInfo. ApiFunctionDefinition reads
 * that method's lambda parameters and their placeholder bricks. Other tests call the singleton's
 * methods with null, empty or missing inputs. Tests that need data run against a DemoServer with a
 * bound session, and those that change definitions or tables also clear the definition caches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CyroTix.DBLayer.Traditional.API;
using CyroTix.DBLayer.Traditional.Context;
using CyroTix.Db.Connectionlib.Pool;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.DefLib.Access.Db;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Unity;
using CyroTix.Mobile.Scripting;
using CyroTix.Process.Lib.Language.Impl;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Tests.Server;
using CyroTix.Toolkit.DB;
using Unity;
using ZalroNor.Context.Impl;
using Xunit;
using ZalroNor.APIDefinition.Impl;

namespace CyroTix.Tests.Part004
{
    /// <summary>
    /// The brick table reaches LhStateTableApi's bricks through ILhStateTableApiScripting; lambda bricks name their
    /// placeholders, which the interpreter evaluates itself.
    /// </summary>
    [Collection(CyroTix.Tests.Part008.UnityCollection.Name)]
    public class LhStateTableApiBrickTests
    {
        /// <summary>
        /// Keeps only the message of each log call, so a test can look for a given line.
        /// </summary>
        private sealed class ListLogger : ILanronoLogger
        {
            public readonly List<string> Lines = new List<string>();
            public void CommandLineInit(string[] args) { }
            public void LogException(Exception e, string message, LogCategories logCategory) => Lines.Add(message);
            public void LogException(Exception e, string message, LogCategories error, bool recursiveExceptionLoggin) => Lines.Add(message);
            public void Write(string message, LogCategories category, string installId = "") => Lines.Add(message);
        }

        /// <summary>
        /// Runs once before the class is first used. From then on, any assembly whose name starts
        /// with "cyrotix." in any case resolves to the assembly holding MobileBrickTable, while
        /// other names fall through with null. The handler stays registered for the rest of the
        /// process.
        /// </summary>
        static LhStateTableApiBrickTests()
        {
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
                new AssemblyName(e.Name).Name.StartsWith("cyrotix.", StringComparison.OrdinalIgnoreCase) ? typeof(MobileBrickTable).Assembly : null;
        }

        [Fact]
        public void FilterBrick_ResolvesToTheInterfaceWithItsRecordPlaceholder()
        {
            var info = MobileBrickTable.Instance.ResolveFunctionNameToExecutionInfos("LhStateTableApi_FilterRecordSet");

            // The brick is reached through the interface, not the class.
            Assert.Equal(typeof(ILhStateTableApiScripting), info.Item1);
            var definition = new ApiFunctionDefinition("LhStateTableApi_FilterRecordSet", info.Item3);
            // The filter brick has exactly one lambda parameter with one signature, and that
            // signature names its placeholder brick.
            var lambda = Assert.Single(definition.LambdaParameter);
            Assert.Equal("LhStateTableApi_PlaceHolderFilter", Assert.Single(lambda.LambdaSignature).PlaceHolderBrick);

            var placeholder = MobileBrickTable.Instance.ResolveFunctionNameToExecutionInfos("LhStateTableApi_PlaceHolderFilter");
            // The placeholder brick itself is a FunctionLambdaPlaceHolder.
            Assert.Equal(typeof(FunctionLambdaPlaceHolder), new ApiFunctionDefinition("LhStateTableApi_PlaceHolderFilter", placeholder.Item3).InitFunction);
        }

        [Fact]
        public void SaveContextTree_IsALambdaWithoutParameter()
        {
            var method = MobileBrickTable.Instance.ResolveFunctionNameToExecutionInfos("LhStateTableApi_SaveContext2").Item3;

            var lambda = Assert.Single(new ApiFunctionDefinition("LhStateTableApi_SaveContext2", method).LambdaParameter);

            // The SaveContext2 lambda's signature takes no parameter.
            Assert.False(Assert.Single(lambda.LambdaSignature).HasParameter);
        }

        [Fact]
        public void Brick_IsInvokedOnTheApisInstance()
        {
            var table = (MobileBrickTable)MobileBrickTable.Instance;
            var info = table.ResolveFunctionNameToExecutionInfos("LhStateTableApi_ManyRandom");

            // Item2 is the implementing class, and ResolveApiObject hands back its singleton
            // instance.
            Assert.Equal(typeof(LhStateTableApi), info.Item2);
            var api = table.ResolveApiObject(info.Item2);
            Assert.Same(LhStateTableApi.Instance, api);
            // The arguments are the context, a count of 5 and the range 1.0 to 2.0. The result has
            // 5 values, each within the range, bounds included.
            var values = (IList<double>)info.Item3.Invoke(api, new object[] { new DictionaryAppContext(), 5, 1.0, 2.0 });

            Assert.Equal(5, values.Count);
            Assert.All(values, v => Assert.InRange(v, 1.0, 2.0));
        }

        [Fact]
        public void CalculateDuration_DefaultsToTheWholeStartDayAndIsNeverNegative()
        {
            var api = LhStateTableApi.Instance;
            var day = new DateTime(2024, 3, 5);

            // Given only a start day, the result is the whole day, 1440 minutes. On one day with
            // the intervals 10:00 and 8:30, it is their difference, 90 minutes. Given an end day
            // but no start day, it is 0.
            Assert.Equal(1440, api.CalculateDuration(null, day, null, null, null).TotalMinutes);
            Assert.Equal(90, api.CalculateDuration(null, day, day, new Intervall(10, 0), new Intervall(8, 30)).TotalMinutes);
            Assert.Equal(0, api.CalculateDuration(null, null, day, null, null).TotalMinutes);
        }

        [Fact]
        public void SaveContextAndFilter_WithoutLambdaOrRecordsGiveNull()
        {
            var api = LhStateTableApi.Instance;
            var env = new DictionaryAppContext();

            // A string in place of a lambda gives null, and so do null records even with a real
            // lambda.
            Assert.Null(api.SaveContext2(env, "no lambda"));
            Assert.Null(api.FilterRecordSet(env, null, (Func<object, object>)(r => true)));
        }

        [Fact]
        public void FormatRecord_WithoutRecordGivesTheStatementsDefault()
        {
            // With no record, the field placeholder {5;;-} is replaced by the part after its last
            // ";", here "-".
            Assert.Equal("Nr: -", LhStateTableApi.Instance.FormatRecord2(new DictionaryAppContext(), null, "Nr: {5;;-}", false));
        }

        [Fact]
        public void ValidityFieldValue_OnATransWithoutValidTo_LogsTheFieldAndTheTable()
        {
            using (var server = new DemoServer())
            {
                var log = new ListLogger();
                // The list logger is registered before sign-in, so the call below logs into it.
                UnityBase.Container.RegisterInstance<ILanronoLogger>(log);
                using (server.SignIn().Bind())
                    // The demo's maintenance records (112) have a date (138) but no valid-to field (139).
                    Assert.Null(LhStateTableApi.Instance.GetValidityTransFieldValue2(new DictionaryAppContext(), 110, "G-001", 112, null, new DateTime(2024, 4, 1), 11, null, null));

                // The logged German message is checked verbatim, including both numbers.
                Assert.Contains("GetValidityTransFieldValue: Das Feld mit der FId 139 existiert nicht auf der DefDb 112", log.Lines);
            }
        }

        [Fact]
        public void ValidityFieldValue_WithALocaleAndAFieldTheTransLacks_GivesNull()
        {
            using (var server = new DemoServer())
            using (server.SignIn().Bind())
            {
                // The maintenance records (112) get a valid-to field (139), so the record valid on the day is found.
                var maintenance = new DefReaderApi().ReadDefDbs(DemoServer.InstallId).Single(d => d.TableNo == 112);
                var fields = maintenance.Fields;
                maintenance.Fields = fields.Append(new CyroTix.DefLib.Core.Db.Field { FId = 139, ColumnName = "F139", FieldTypeFileRepresentation = "Date" }).ToArray();
                DbConnectionPool.Pool().ExecuteNonQuery(new Statement("ALTER TABLE T_TRANS12 ADD F139 DATETIME NULL"), false);
                DbConnectionPool.Pool().ExecuteNonQuery(new Statement("UPDATE T_TRANS12 SET F139 = '2024-12-31T00:00:00'"), false);
                try
                {
                    // Clears both caches so that the changed definition is read.
                    DefDbWorld.ClearCache(DemoServer.InstallId);
                    DefUtils.ClearCache(DemoServer.InstallId);

                    // Even though a valid record exists, asking for field 9999 with locale "de"
                    // gives null.
                    Assert.Null(LhStateTableApi.Instance.GetValidityTransFieldValue2(new DictionaryAppContext(), 110, "G-001", 112, null, new DateTime(2024, 4, 1), 9999, "de", null));
                }
                finally
                {
                    // Restores the field list and clears the caches again so later code sees the
                    // original definition.
                    maintenance.Fields = fields;
                    DefDbWorld.ClearCache(DemoServer.InstallId);
                    DefUtils.ClearCache(DemoServer.InstallId);
                }
            }
        }

        [Fact]
        public void RecordCount_WithALocaleAndAFieldTheTableLacks_GivesZero()
        {
            using (var server = new DemoServer())
            using (server.SignIn().Bind())
            {
                // Field 9999 is missing from table 110, so the count is 0 instead of an error.
                Assert.Equal(0, LhStateTableApi.Instance.GetRecordCount3(new DictionaryAppContext(), 110, 9999, "x", null, "de"));
                // a table the installation lacks
                Assert.Equal(0, LhStateTableApi.Instance.GetRecordCount3(new DictionaryAppContext(), 9999, 5, "x", null, "de"));
            }
        }

        [Fact]
        public void ValidityRecords_WithoutARecord_GiveNull()
        {
            var api = LhStateTableApi.Instance;
            var env = new DictionaryAppContext();

            // Without a record, each of the four lookups gives null.
            Assert.Null(api.GetFirstValidityRecord(env, null, 112, null));
            Assert.Null(api.GetActiveValidityTransRecord(env, null, 112, null));
            Assert.Null(api.GetNextValidityTransRecord(env, null, 112, DateTime.Today, null));
            Assert.Null(api.GetPreviousValidityRecord(env, null, 112, DateTime.Today, null));
        }

        [Fact]
        public void TransRecordSuccessors_WithoutFilter_CountASavedFollower()
        {
            using (var server = new DemoServer())
            using (server.SignIn().Bind())
            {
                // The demo database has no table for the links between transaction records: W-001 is followed by W-002.
                DbConnectionPool.Pool().ExecuteNonQuery(new Statement("CREATE TABLE T_TRANS_LINK (LTRG UNIQUEIDENTIFIER, LTRTBL INT, RTRG UNIQUEIDENTIFIER, RTRTBL INT)"), false);
                // Links W-001 (…0001) to W-002 (…0002), both in table 112.
                DbConnectionPool.Pool().ExecuteNonQuery(new Statement("INSERT INTO T_TRANS_LINK VALUES ('30000000-0000-0000-0000-000000000001', 112, '30000000-0000-0000-0000-000000000002', 112)"), false);
                var record = CallableFactory.Call<IRecordApi>().GetRecordByUniqueId(112, new Guid("30000000-0000-0000-0000-000000000001"));

                // With both filters null, the one saved follower is enough for true.
                Assert.True(LhStateTableApi.Instance.HasTransRecordSuccessors(new DictionaryAppContext(), record, null, null));
            }
        }

        [Fact]
        public void ChangeRecordSetOrder_WithAnEmptyListGivesItBack()
        {
            var records = new List<IRecord>();

            // An empty list comes back as the same instance, not as a new list.
            Assert.Same(records, LhStateTableApi.Instance.ChangeRecordSetOrder(new DictionaryAppContext(), records, 1000, 1, 2));
        }
    }
}
