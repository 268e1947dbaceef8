/*
 * Drives the record, filter and change-range APIs on the demo installation's devices the way the
 * mobile app does. The tests read the first, next and searched card, generate sequence numbers,
 * save a changed field through a change range, run the uniqueness check on the device number, step
 * to the previous record in a given order, cut a page sorted by a catalog value, and run a rule
 * thread for an installation the server does not serve. Tests that call through server.Call set
 * SecurityToken.ClientToken to the sign-in's token and reset it to null in finally, so a failing
 * assert leaves no token for the next test. The other tests bind the token for a using block and
 * call the filter API directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.Framework.Currency;
using CyroTix.Framework.Session;
using CyroTix.Server.DbLayer.Api.Lib;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Lib.ApiAdapter;
using CyroTix.Server.Network.Lib.Dispatcher;
using CyroTix.Tests.Part008;
using CyroTix.Tests.Server;
using Xunit;

namespace CyroTix.Tests.Part020
{
    /// <summary>
    /// The record and filter API on the demo installation's cards (table 110 Geräte), behind the licence check.
    /// </summary>
    [Collection(UnityCollection.Name)]
    public sealed class RecordApiDemoTests
    {
        private const int Devices = 110;
        /// <summary>
        /// Field 5 holds the device number, such as G-001; the card check test shows that it must
        /// be unique.
        /// </summary>
        private const int FieldId = 5;
        /// <summary>
        /// Field 12 is the device name, which is set and then searched for in the change-range
        /// test.
        /// </summary>
        private const int NameFieldId = 12;
        /// <summary>
        /// A number field, used for the plain sequence number without a definition.
        /// </summary>
        private const int QuantityFieldId = 8002;

        [Fact]
        public void FirstNextAndSearchedCard_AreTheDemoDevices()
        {
            using (var server = new DemoServer())
            try
            {
                // The app keeps the session as its client token after the sign-in (BaseApiService).
                SecurityToken.ClientToken = server.SignIn();
                var records = server.Call<IRecordApi>();

                // The first card in the table's order is G-001, and GetNextObjCat steps from its
                // key to G-002.
                var first = records.GetFirstObjCat(Devices);
                Assert.Equal("G-001", first.Value<string>(null, FieldId));
                var next = records.GetNextObjCat(first.Key);
                Assert.Equal("G-002", next.Value<string>(null, FieldId));
                // GetSetByFIdValue returns a set positioned on the matching record, which is read
                // through Current.
                var set = records.GetSetByFIdValue(Devices, FieldId, "G-003");
                Assert.Equal("G-003", set.Current.Value<string>(null, FieldId));
            }
            finally
            {
                SecurityToken.ClientToken = null;
            }
        }

        [Fact]
        public void SequenceNumber_FillsTheMasksDigitsAfterTheHighestInUse()
        {
            using (var server = new DemoServer())
            try
            {
                SecurityToken.ClientToken = server.SignIn();
                var records = server.Call<IRecordApi>();
                var card = records.GetFirstObjCat(Devices);

                // In the mask, {Client} becomes client 1 and {Table} becomes 110, and ### is
                // filled with three digits.
                Assert.Equal("G-1-001/110", records.GenerateSequenceNo(card, FieldId, "G-{Client}-###/{Table}", null, null, null));
                // A second call with the same mask gives 002, although the card was not saved in
                // between, so each generated number counts on from the last one.
                Assert.Equal("G-1-002/110", records.GenerateSequenceNo(card, FieldId, "G-{Client}-###/{Table}", null, null, null));
                // Under the mask G-###, the highest number in use is the demo's G-003, so the next
                // number is G-004.
                Assert.Equal("G-004", records.GenerateSequenceNo(card, FieldId, "G-###", null, null, null));
            }
            finally
            {
                SecurityToken.ClientToken = null;
            }
        }

        [Fact]
        public void PlainSequenceNumber_CountsOnFromAHigherNumberSavedSince()
        {
            using (var server = new DemoServer())
            try
            {
                SecurityToken.ClientToken = server.SignIn();
                var records = server.Call<IRecordApi>();
                var card = records.GetFirstObjCat(Devices);
                // Before the save, the next plain number for the quantity field is 5.
                Assert.Equal("5", records.GenerateSequenceNoWithoutDefinition(card, QuantityFieldId, null, true, null));

                var ranges = server.Call<IChangeRangeApi>();
                var rangeId = Guid.NewGuid();
                // The card's key with its timestamp, in a new mobile change range, as the app
                // sends it.
                var cardKey = new KeyTimeStamp(card, new MobileClientChangeRange());
                // Quantity 20 is checked and set on the card in range rangeId; the save below
                // writes it to the table.
                ranges.CheckAndSetIsCardChanged(rangeId, cardKey, null, null, true, null, new[] { cardKey }, true, true, true, "",
                    CallSource.Client, new FieldValue(Devices, QuantityFieldId, 20));
                // The save uses the same rangeId and card key; its status payload must be Success
                // before the number is asked for again.
                Assert.Equal(ApiCallResult.Success, ranges.SaveChangeRange(rangeId, new[] { card.Key }, null, true, null, null, null, true).Status.Payload);

                // With 20 now stored, the next number is 21: one above the highest value saved,
                // not one above the earlier result of 5.
                Assert.Equal("21", records.GenerateSequenceNoWithoutDefinition(card, QuantityFieldId, null, true, null));
            }
            finally
            {
                SecurityToken.ClientToken = null;
            }
        }

        [Fact]
        public void ChangedField_SavedThroughAChangeRange_IsReadBackFromTheDatabase()
        {
            using (var server = new DemoServer())
            try
            {
                SecurityToken.ClientToken = server.SignIn();
                var card = server.Call<IRecordApi>().GetFirstObjCat(Devices);

                // What the app's card save sends (CardModelAdapter.SetValue and Save through its MobileClientChangeRange):
                // the field checked and set in the change range on the server, then the range saved there.
                var ranges = server.Call<IChangeRangeApi>();
                var rangeId = Guid.NewGuid();
                var cardKey = new KeyTimeStamp(card, new MobileClientChangeRange());
                ranges.CheckAndSetIsCardChanged(rangeId, cardKey, null, null, true, null, new[] { cardKey }, true, true, true, "",
                    CallSource.Client, new FieldValue(Devices, NameFieldId, "Kreiselpumpe Halle 2"));
                // Status.Payload carries the save's ApiCallResult.
                var saved = ranges.SaveChangeRange(rangeId, new[] { card.Key }, null, true, null, null, null, true).Status;

                Assert.Equal(ApiCallResult.Success, saved.Payload);
                // A search by the new name reads the table anew.
                var found = server.Call<IRecordApi>().GetSetByFIdValue(Devices, NameFieldId, "Kreiselpumpe Halle 2");
                // The renamed card is still G-001, the first device, so the name was written to
                // that card.
                Assert.Equal("G-001", found.Current.Value<string>(null, FieldId));
            }
            finally
            {
                SecurityToken.ClientToken = null;
            }
        }
        [Fact]
        public void DeviceNumberInUse_IsFlaggedByTheCardCheck()
        {
            using (var server = new DemoServer())
            try
            {
                SecurityToken.ClientToken = server.SignIn();
                var card = server.Call<IRecordApi>().GetFirstObjCat(Devices);

                // The device number is unique; the app shows the check's message and does not send the save.
                var cardKey = new KeyTimeStamp(card, new MobileClientChangeRange());
                // Setting the device number to G-002, which the second card already has, is only
                // checked here. The range is never saved, and its messages are read from the
                // returned ChangeRange.
                var checkedRange = server.Call<IChangeRangeApi>().CheckAndSetIsCardChanged(Guid.NewGuid(), cardKey, null, null, true, null,
                    new[] { cardKey }, true, true, true, "", CallSource.Client, new FieldValue(Devices, FieldId, "G-002")).ChangeRange;

                // Messages are keyed first by the card's GlobalKey and then by field id; 10010 is
                // the id expected for field 5 of this card.
                Assert.Equal(10010, checkedRange.Messages()[new GlobalKey(card.Key)][FieldId].MessageId);
            }
            finally
            {
                SecurityToken.ClientToken = null;
            }
        }

        [Fact]
        public void PrevInAGivenAscendingOrder_IsTheDeviceBefore()
        {
            using (var server = new DemoServer())
            using (server.SignIn().Bind())
            {
                var filter = new FilterApi();
                // Finds G-003 through a filter argument on field 5.
                var third = filter.InternalRetrieveFirst(Devices, -1, null, new SqlArgSet { new FIdArg(FieldId, "G-003") });

                // Stepping back from G-003's key in ascending device-number order gives G-002, the
                // record just before it in that order.
                var prev = filter.InternalRetrievePrev(Devices, -1, third.Key, null, null, new FIdOrderSet(new FIdOrder(DbOrder.Asc, FieldId)));
                Assert.Equal("G-002", prev.Value<string>(null, FieldId));
            }
        }

        [Fact]
        public void PageSortedByTheCategorysName_HoldsOnlyTheCountAskedFor()
        {
            using (var server = new DemoServer())
            using (server.SignIn().Bind())
            {
                // Sorting by a catalog's value (#CATVAL) makes the page be cut from all rows in memory.
                var byCategoryName = new FIdOrderSet(new FIdOrder(DbOrder.Asc, NameFieldId, 8003));

                // Asks for one row ordered by the category's name; the result must hold exactly
                // that one row, G-002.
                var page = new FilterApi().InternalRetrievePage(Devices, -1, null, null, 1, 0, byCategoryName);
                Assert.Equal(new[] { "G-002" }, page.Select(r => r.Value<string>(null, FieldId)));
            }
        }

        [Fact]
        public void RuleOnItsOwnThread_ForAnInstallationNotServed_EndsWithoutThrowing()
        {
            using (var server = new DemoServer())
            {
                // A token for an installation named NOTSERVED, which this demo server does not
                // serve.
                var token = new SecurityToken("admin", "NOTSERVED", 1, "de-AT", "DEF", TokenSource.Mobile, TokenType.User, "de", "de-AT",
                    LHCurrencies.Euro, LHCurrencies.Euro, "12");
                // The body of the thread that InternalExecuteSimpleRuleAsync starts, run here: what escapes it ends the server.
                var run = typeof(RecordApi).GetMethod("RuleExecuterThread", BindingFlags.Instance | BindingFlags.NonPublic);
                // The argument is the tuple the thread receives: the token string, the rule name
                // and its argument list. The test passes when Invoke returns.
                run.Invoke(new RecordApi(), new object[] { Tuple.Create(token.Token, "0.Data.Saving", new List<object>()) });
            }
        }
    }
}
