using CyroTix.DefLib.Common.Enum;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;
using Xunit;

namespace CyroTix.Tests.Part019
{
    public class FIdOrderSetTests
    {
        [Fact]
        public void GetStringHash_NamesEachFieldAndDirection_AndFollowsChanges()
        {
            var set = new FIdOrderSet { new FIdOrder(DbOrder.Asc, 12), new FIdOrder(DbOrder.Desc, FKenns.TimeStamp) };

            // Each order is written as its field id followed by A or D. 12 Asc gives "12A", and
            // TimeStamp Desc gives "7007D".
            Assert.Equal("12A7007D", set.GetStringHash());

            set.RemoveAt(0);
            set.Add(new FIdOrder(DbOrder.Asc, FKenns.UniqueId));

            // After RemoveAt(0) and Add, the order is TimeStamp Desc and then UniqueId Asc, which
            // gives "7007D" + "999A".
            Assert.Equal("7007D999A", set.GetStringHash());
        }
    }
}
