/*
 * Tests of server-side ordering and record values: the string hash of an ordered field list, how
 * field values compare under ascending and descending order, a value written to the mirror side of
 * a double-sided movement, and the search for validity records that overlap a date range. All
 * tests but the first start a demo server and bind the sign-in's token around their work. The
 * third test changes a cached definition and the database's table, and clears the definition cache
 * in its finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CyroTix.Db.Connectionlib.Pool;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.DefLib.Access;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.DefLib.Common.Enum;
using CyroTix.DefLib.Core.Db.Impl;
using CyroTix.MultiLang;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.DbLayer.Lib.ApiAdapter;
using CyroTix.Tests.Server;
using Xunit;
using ZalroNor.Context.Impl;

namespace CyroTix.Tests.Part019
{
    /// <summary>
    /// xUnit never runs tests of one collection in parallel with each other, which matters here
    /// because these tests change process-wide state such as cached definitions and the demo
    /// database.
    /// </summary>
    [Collection(CyroTix.Tests.Part008.UnityCollection.Name)]
    public class FIdOrderSetTests
    {
        [Fact]
        public void GetStringHash_NamesEachFieldAndDirection_AndFollowsChanges()
        {
            // Two orders: field 12 ascending, then the timestamp field descending; the hash is
            // expected to follow this list order.
            var set = new FIdOrderSet { new FIdOrder(DbOrder.Asc, 12), new FIdOrder(DbOrder.Desc, FKenns.TimeStamp) };

            Assert.Equal("12A7007D", set.GetStringHash());

            set.RemoveAt(0);
            set.Add(new FIdOrder(DbOrder.Asc, FKenns.UniqueId));

            // After the first order is removed and a unique-id order is appended, the expected
            // hash begins with the text that ended the first hash. So each order contributes its
            // own part, and the set's hash is worked out again from its current contents.
            Assert.Equal("7007D999A", set.GetStringHash());
        }

        [Fact]
        public void FieldValue_CompareTo_AscendingPutsTheSmallerValueAndNullFirst()
        {
            // Both values belong to table 110's field 8002. The asserts show that under Asc, 5
            // compares above 3.
            using (var server = new DemoServer())
            using (server.SignIn().Bind())
            {
                // the devices' quantity (110, 8002), a number field
                Assert.True(new FieldValue(110, 8002, 5).CompareTo(new FieldValue(110, 8002, 3), DbOrder.Asc) > 0);
                // A null value compares below a number under Asc, so nulls sort first.
                Assert.True(new FieldValue(110, 8002, null).CompareTo(new FieldValue(110, 8002, 3), DbOrder.Asc) < 0);
                // Desc flips the sign for the same pair: 5 against 3 gives a negative result, so 5
                // sorts before 3.
                Assert.True(new FieldValue(110, 8002, 5).CompareTo(new FieldValue(110, 8002, 3), DbOrder.Desc) < 0);
            }
        }

        [Fact]
        public void FieldValueSetOnTheMirrorSide_IsReadBackThere_AndLeavesTheMainSidesOwnField()
        {
            using (var server = new DemoServer())
            using (server.SignIn().Bind())
            {
                // A double-sided movement 200 between the objects 100 and 101; its mirror side is 201.
                var world = new DataWorld(DemoServer.InstallId, name => new List<CyroTix.DefLib.Core.View.DefView>(), name => new CyroTix.DefLib.Core.View.Ribbon.Ribbon());
                // Both objects list table 200 as a child transaction; together with MirrorTrans
                // 201 and the two parent objects this describes the double-sided movement.
                foreach (var table in new[] { 100, 101 })
                    world.Add(new DefDbObjectBase { TableNo = table, DBTable = "T_OBJ" + table, Name = new MultiLangString("Objekt " + table, true),
                        Fields = new CyroTix.DefLib.Core.Db.Field[0], Transes = new[] { new CyroTix.DefLib.Core.TransChild { TableNo = 200 } } });
                world.Add(new DefDbTransBase { TableNo = 200, MirrorTrans = 201, ParentObject = 100, MirrorParentObject = 101, DBTable = "T_TRANS200",
                    Name = new MultiLangString("Buchung", true), Fields = new CyroTix.DefLib.Core.Db.Field[0] });
                // Called once all base definitions are added; the Tables lookup and MirroredTrans
                // below read the world it builds.
                world.DbDefsLoaded(false);
                var main = (DefDbTrans)world.DefDbWorld.Tables[200];
                var mirror = main.MirroredTrans;

                // A main-side record with an empty value dictionary; GetOtherSide gives the view
                // of its mirror side.
                var record = new StateTableTransReader(new StateTableKey(main, (DefDbObjCat)world.DefDbWorld.Tables[100], Guid.NewGuid()), new Dictionary<int, object>());
                var otherSide = record.GetOtherSide(null);
                var parentGuid = Guid.NewGuid();
                // The field id is resolved on the mirror definition, so the value is set on the
                // mirror's own parent field.
                otherSide.SetValueImplicit(null, null, new FieldValue(mirror.FieldsFId(FKenns.ParentUniqueId), parentGuid));

                // Reading the value back on the other side gives the same guid.
                Assert.Equal(parentGuid, otherSide.ValueType<Guid>(null, mirror.FieldsFId(FKenns.ParentUniqueId), null));
                // The main record's field of the same kind stays null, so writing one side does
                // not carry over to the other.
                Assert.Null(record.ValueType<Guid>(null, main.FieldsFId(FKenns.ParentUniqueId), null));
            }
        }

        [Fact]
        public void ValidityRecordStartingInTheRangeAndEndingAfterIt_IsAmongThoseStartingOrEndingThere()
        {
            using (var server = new DemoServer())
            using (server.SignIn().Bind())
            try
            {
                // The maintenance records (112) get an end date (139) beside their date (138): W-001 runs from 15 March to 30 April 2024.
                var maintenance = DefUtils.DefDb(112);
                // Adds the end-date field 139 to the cached definition of table 112.
                maintenance.Fields.Add(new Field(maintenance, new CyroTix.DefLib.Core.Db.Field { FId = 139, FieldType = FieldType.Date, ColumnName = "F139",
                    Name = new MultiLangString("Ende", true) }));
                // Sets the private cached FieldsFIds to null so that it is built again and
                // includes the added field.
                typeof(DefDb).GetField("FieldsFIds", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(maintenance, null);
                // The table behind 112 gets the matching column F139.
                DbConnectionPool.Pool().ExecuteNonQuery(new Statement("ALTER TABLE T_TRANS12 ADD F139 DATETIME"), false);
                // W-001 gets an end that lies after the searched range, while its start lies
                // inside it.
                DbConnectionPool.Pool().ExecuteNonQuery(new Statement("UPDATE T_TRANS12 SET F139 = '2024-04-30T00:00:00' WHERE F6 = 'W-001'"), false);
                // The device whose field 5 is G-001; the maintenance records are searched for this
                // device.
                var device = new FilterApi().InternalRetrieveFirst(110, -1, null, new SqlArgSet { new FIdArg(5, "G-001") });

                var found = new ValidityTransApi().GetAllExistingValidityTransBetween2Dates(null, 112, new DateTime(2024, 3, 1), new DateTime(2024, 3, 31),
                    true, true, null, device, null, new DictionaryAppContext(), null);

                // Only W-001 is expected. It is found by its start in the range, even though its
                // end lies past the range.
                Assert.Equal(new[] { "W-001" }, found.Select(r => r.Value<string>(null, 6)));
                // The check variant over the same range and device must report that such a record
                // exists.
                Assert.True(new ValidityTransApi().CheckExistingValidityTransBetween2Dates(null, 112, new DateTime(2024, 3, 1), new DateTime(2024, 3, 31),
                    null, device, null, new DictionaryAppContext(), null));
            }
            finally
            {
                // Clearing the definition cache drops the added field 139, so later tests see the
                // original definition.
                DefUtils.ClearCache(DemoServer.InstallId);
            }
        }
    }
}
