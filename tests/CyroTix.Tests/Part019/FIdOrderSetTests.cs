using CyroTix.DefLib.Common.Enum;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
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
    }
}
