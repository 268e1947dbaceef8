using System;
using System.Collections.Generic;
using CyroTix.DefLib.Access;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.DefLib.Common.Enum;
using CyroTix.DefLib.Core.Db.Impl;
using CyroTix.MultiLang;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Tests.Server;
using Xunit;

namespace CyroTix.Tests.Part019
{
    [Collection(CyroTix.Tests.Part008.UnityCollection.Name)]
    public class FIdOrderSetTests
    {
        [Fact]
        public void GetStringHash_NamesEachFieldAndDirection_AndFollowsChanges()
        {
            var set = new FIdOrderSet { new FIdOrder(DbOrder.Asc, 12), new FIdOrder(DbOrder.Desc, FKenns.TimeStamp) };

            Assert.Equal("12A7007D", set.GetStringHash());

            set.RemoveAt(0);
            set.Add(new FIdOrder(DbOrder.Asc, FKenns.UniqueId));

            Assert.Equal("7007D999A", set.GetStringHash());
        }

        [Fact]
        public void FieldValue_CompareTo_AscendingPutsTheSmallerValueAndNullFirst()
        {
            using (var server = new DemoServer())
            using (server.SignIn().Bind())
            {
                // the devices' quantity (110, 8002), a number field
                Assert.True(new FieldValue(110, 8002, 5).CompareTo(new FieldValue(110, 8002, 3), DbOrder.Asc) > 0);
                Assert.True(new FieldValue(110, 8002, null).CompareTo(new FieldValue(110, 8002, 3), DbOrder.Asc) < 0);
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
                foreach (var table in new[] { 100, 101 })
                    world.Add(new DefDbObjectBase { TableNo = table, DBTable = "T_OBJ" + table, Name = new MultiLangString("Objekt " + table, true),
                        Fields = new CyroTix.DefLib.Core.Db.Field[0], Transes = new[] { new CyroTix.DefLib.Core.TransChild { TableNo = 200 } } });
                world.Add(new DefDbTransBase { TableNo = 200, MirrorTrans = 201, ParentObject = 100, MirrorParentObject = 101, DBTable = "T_TRANS200",
                    Name = new MultiLangString("Buchung", true), Fields = new CyroTix.DefLib.Core.Db.Field[0] });
                world.DbDefsLoaded(false);
                var main = (DefDbTrans)world.DefDbWorld.Tables[200];
                var mirror = main.MirroredTrans;

                var record = new StateTableTransReader(new StateTableKey(main, (DefDbObjCat)world.DefDbWorld.Tables[100], Guid.NewGuid()), new Dictionary<int, object>());
                var otherSide = record.GetOtherSide(null);
                var parentGuid = Guid.NewGuid();
                otherSide.SetValueImplicit(null, null, new FieldValue(mirror.FieldsFId(FKenns.ParentUniqueId), parentGuid));

                Assert.Equal(parentGuid, otherSide.ValueType<Guid>(null, mirror.FieldsFId(FKenns.ParentUniqueId), null));
                Assert.Null(record.ValueType<Guid>(null, main.FieldsFId(FKenns.ParentUniqueId), null));
            }
        }
    }
}
