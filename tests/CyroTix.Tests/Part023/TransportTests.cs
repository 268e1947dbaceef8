using System.Collections.Generic;
using System.Data;
using System.IO;
using CyroTix.Server.Network.Lib.Formatter;
using CyroTix.Toolkit.Serialization;
using CyroTix.Toolkit.Session;
using Xunit;

namespace CyroTix.Tests.Part023
{
    /// <summary>
    /// The server hands search results and rights to the app through the wave formatter.
    /// </summary>
    public class TransportTests
    {
        /// <summary>
        /// Reads back from the start of the same stream the value was written to.
        /// </summary>
        private static object RoundTrip(object o)
        {
            var ms = new MemoryStream();
            ValueFormatterFactory.Write(ms, o);
            // Without rewinding, Read would start at the end of the written data.
            ms.Position = 0;
            return ValueFormatterFactory.Read(ms);
        }

        [Fact]
        public void SearchResult_ArrivesWithColumnsAndValues()
        {
            var table = new DataTable();
            table.Columns.Add(new DataColumn("Name", typeof(string)) { Caption = "Name" });
            table.Columns.Add("Id", typeof(int));
            table.Rows.Add("a", 1);
            // DBNull in a string column must come back as null.
            table.Rows.Add(System.DBNull.Value, 2);

            var back = Assert.IsType<DataTableSurrogate>(RoundTrip(new DataTableSurrogate(table, 0, -1)));
            Assert.Equal(2, back.RecordCount);
            Assert.Equal("a", back.GetValue(0, 0));
            Assert.Null(back.GetValue(1, 0));
            Assert.Equal(2, back.GetValue(1, 1));
            // The column's type survives the trip, so Id is still read as int.
            Assert.Equal(typeof(int), back.GetColumnByName("Id").DataType);
        }

        [Fact]
        public void RightsSettings_ArriveWithTheirChecks()
        {
            // Table 126, field 12 with Read only, mandator 3 and role "Planner" are each checked
            // after the trip.
            var settings = new RightsSettings(new HashSet<int> { (int)GlobalRights.UseDms },
                new Dictionary<int, TableRights> { { 126, TableRights.View } },
                new Dictionary<int, Dictionary<int, FieldRights>> { { 126, new Dictionary<int, FieldRights> { { 12, FieldRights.Read } } } },
                new Dictionary<int, string> { { 3, "Client 3" } }, new Dictionary<string, ClientGroup>(), new[] { "Planner" }, new RestrictionSet());

            var back = Assert.IsType<RightsSettings>(RoundTrip(settings));
            Assert.True(back.CheckGlobalRight(GlobalRights.UseDms));
            Assert.True(back.CheckTableRight(TableRights.View, 126));
            // Field 12 has only Read, so a Write check must fail after the trip.
            Assert.False(back.CheckFieldRight(FieldRights.Write, 126, 12));
            Assert.True(back.CheckRole("Planner"));
            Assert.True(back.CheckMandatorRight(3));
            Assert.NotNull(back.RestrictionSet);
        }
    }
}
