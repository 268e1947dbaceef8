using System.Collections.ObjectModel;
using System.Linq;
using CyroTix.Mobile.UI.Controls.DataList;
using CyroTix.Mobile.UI.Pages.Card;
using CyroTix.Selection.Common.Components.Impl.Field;
using CyroTix.Toolkit.Serialization;
using Xamarin.Forms;
using Xunit;

namespace CyroTix.Tests.Part009
{
    // Application.Current is one static for all tests: these run apart from the others.
    [Collection(CyroTix.Tests.Part008.UnityCollection.Name)]
    public class DataListTests
    {
        public DataListTests()
        {
            TestPlatform.Ensure();
            // The rows' cells size their margins from the app's main page, as on a device.
            if (Application.Current?.MainPage == null)
                Application.Current = new Application { MainPage = new ContentPage() };
        }

        /// <summary>
        /// Columns are named as given, titled "&lt;name&gt; Titel" and numbered by position. The
        /// record count comes from the first column, so at least one column is needed and all
        /// should have as many values.
        /// </summary>
        private static DataTableSurrogate Result(params (string Name, object[] Values)[] columns)
        {
            return new DataTableSurrogate
            {
                DataColumnSurrogates = columns.Select((c, i) => new DataColumnSurrogate(c.Name, c.Name + " Titel", i, typeof(object), c.Values)).ToArray(),
                RecordCount = columns[0].Values.Length
            };
        }

        [Fact]
        public void NextPage_AddsOnlyTheRowsNotShownYet()
        {
            var list = new DataList();
            var items = (ObservableCollection<ListDataItem>)list.ItemsSource;
            var header = new FieldMapper { new FieldMapEntry { ColumnName = "name" } };

            // The header maps only "name", so only that column is flagged as shown in the header.
            list.Refresh(Result(("name", new object[] { "Müller", "Meier" }), ("ort", new object[] { "Köln", null })), header);
            Assert.Equal(2, items.Count);

            // The second result repeats the first two rows; only the third is new and must be
            // appended.
            list.AddItems(Result(("name", new object[] { "Müller", "Meier", "Schulz" }), ("ort", new object[] { "Köln", null, "Bonn" })), header);

            Assert.Equal(new[] { 0, 1, 2 }, items.Select(i => i.RowIndex));
            var last = items[2].DataListColumns;
            Assert.Equal(new[] { "Schulz", "Bonn" }, last.Select(c => c.Value));
            Assert.Equal(new[] { "name Titel", "ort Titel" }, last.Select(c => c.Name));
            Assert.Equal(new[] { true, false }, last.Select(c => c.IsHeaderInMobile));
            Assert.Null(items[1].DataListColumns[1].Value);
        }

        [Fact]
        public void RowsBody_ShowsTheColumnsPastTheFirstFour_NotTheHeaderColumnThatComesLast()
        {
            var list = new DataList();
            var items = (ObservableCollection<ListDataItem>)list.ItemsSource;
            // Six columns with the header column last: the body skips the first four and the
            // header column, which leaves only "e".
            list.Refresh(Result(("a", new object[] { "1" }), ("b", new object[] { "2" }), ("c", new object[] { "3" }),
                ("d", new object[] { "4" }), ("e", new object[] { "5" }), ("name", new object[] { "Müller" })),
                new FieldMapper { new FieldMapEntry { ColumnName = "name" } });

            // The body names each of its fields above the value.
            var body = new DataListCell { BindingContext = items[0] }.Descendants().OfType<FieldLabel>().Select(l => l.Text);

            Assert.Equal(new[] { "e Titel" }, body);
        }

        [Fact]
        public void Refresh_WithAnEmptyResultClearsTheList()
        {
            var list = new DataList();
            var items = (ObservableCollection<ListDataItem>)list.ItemsSource;
            list.Refresh(Result(("name", new object[] { "Müller" })), null);

            // A default surrogate has no columns and no records.
            list.Refresh(new DataTableSurrogate(), null);

            Assert.Empty(items);
        }
    }
}
