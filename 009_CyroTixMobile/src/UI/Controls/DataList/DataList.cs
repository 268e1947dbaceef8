/*
 * Shows the rows of a DataTableSurrogate as a scrolling list of collapsible record cards. AddItems
 * turns each table row into a ListDataItem of formatted DataListColumn values and appends it to
 * the observable collection the ListView is bound to. The item template builds a DataListCell for
 * each row. When bound, the cell fills its header with an optional image and the first non-header
 * values. If more non-header columns remain, it also builds a collapsible body that holds them.
 * Taps that open a record surface as the list's ShowRecordTapped event, and the last row appearing
 * raises ScrollBottomReached so callers can append more rows.
 */
using CyroTix.DefLib.Access.FieldIdentifier;
using CyroTix.Framework.Session;
using CyroTix.Mobile.Helper.UI;
using CyroTix.Mobile.UI.Controls.DropDown;
using CyroTix.Mobile.UI.Pages.Card;
using CyroTix.Mobile.UI.Settings;
using CyroTix.Selection.Common.Components.Impl.Field;
using CyroTix.Shared.Controls.DrawingContext;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Toolkit.Serialization;
using CyroTix.Vfm.Common.StateTables;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Xamarin.Forms;

namespace CyroTix.Mobile.UI.Controls.DataList
{
    /// <summary>
    /// List control whose ItemsSource is always the private dataItems collection, so rows change
    /// only through Refresh, AddItems and the iOS tap handler.
    /// </summary>
    public class DataList : ListView
    {
        /// <summary>
        /// Raised with the tapped DataListCell as sender, forwarded from every cell the item
        /// template creates.
        /// </summary>
        public event EventHandler ShowRecordTapped;
        /// <summary>
        /// Raised each time the last item in the collection becomes visible, which can happen more
        /// than once for the same row.
        /// </summary>
        public EventHandler<EventArgs> ScrollBottomReached;

        /// <summary>
        /// Row models in display order; the count also marks the first table row AddItems still has
        /// to add.
        /// </summary>
        private ObservableCollection<ListDataItem> dataItems;

        public DataList()
        {
            this.HorizontalOptions = LayoutOptions.FillAndExpand;
            this.VerticalOptions = LayoutOptions.FillAndExpand;
            this.HasUnevenRows = true;

            this.dataItems = new ObservableCollection<ListDataItem>();

            this.ItemsSource = this.dataItems;
            // Each cell gets its own forwarding handler, so a tap in any row reaches subscribers
            // of the list's ShowRecordTapped.
            this.ItemTemplate = new DataTemplate(() => 
            {
                ViewCell cell = new ViewCell();
                DataListCell dataListCell = new DataListCell();
                dataListCell.ShowRecordTapped += (sender, args) =>
                {
                    ShowRecordTapped?.Invoke(sender, args);
                };
                cell.View = dataListCell;
                return cell;
            });

            this.ItemAppearing += DataList_ItemAppearing;
            // On iOS, collapse state is toggled here by the list; on Android and UWP the cell's
            // header tap toggles it instead.
            if (Device.RuntimePlatform == "iOS")
            {
                this.ItemTapped += DataList_ItemTapped;
            }
        }

        /// <summary>
        /// Removing the item and inserting it back at the same index makes the list bind a cell to
        /// it again. The DataListCell's OnBindingContextChanged then applies the flipped
        /// IsCollapsed value.
        /// </summary>
        private void DataList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var item = e.Item as ListDataItem;
            var itemIndex = dataItems.IndexOf(item);
            dataItems.Remove(item);
            item.IsCollapsed = !item.IsCollapsed;
            dataItems.Insert(itemIndex, item);
        }

        /// <summary>
        /// Compares by reference against the last item. With 20 rows loaded, only the appearance of
        /// row 19 raises ScrollBottomReached.
        /// </summary>
        private void DataList_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            var bindings = this.ItemsSource as ObservableCollection<ListDataItem>;

            if (bindings.Count == 0)
            {
                return;
            }
            if (e.Item == bindings[bindings.Count - 1])
            {
                ScrollBottomReached?.Invoke(sender, e);
            }
        }

        /// <summary>
        /// Clears all rows first, so AddItems starts again from table row 0.
        /// </summary>
        public void Refresh(DataTableSurrogate dataTable, FieldMapper fieldMapper, int? imageNameColumnIndex = null, int? tableNameColumnIndex = null)
        {
            this.dataItems.Clear();
            this.AddItems(dataTable, fieldMapper, imageNameColumnIndex, tableNameColumnIndex);
        }

        /// <summary>
        /// Appends only the rows of dataTable beyond those already shown. This assumes the table
        /// holds every row from index 0 onward, not just the new page. A null table or one without
        /// columns leaves the list unchanged.
        /// </summary>
        public void AddItems(DataTableSurrogate dataTable, FieldMapper headerFieldMapper, int? imageNameColumnIndex = null, int? tableNameColumnIndex = null)
        {
            if (dataTable == null || dataTable.DataColumnSurrogates == null || dataTable.DataColumnSurrogates.Length == 0)
            {
                return;
            }
            
            // With 20 items shown and RecordCount 35, this loop builds rows 20 to 34.
            for (int rowIndex = this.dataItems.Count; rowIndex < dataTable.RecordCount; rowIndex++)
            {
                var columns = new List<DataListColumn>();
                for (int columnIndex = 0; columnIndex < dataTable.ColumnCount; columnIndex++)
                {
                    var column = dataTable.DataColumnSurrogates[columnIndex];
                    // Null columns are skipped, so a row's DataListColumns can be shorter than
                    // ColumnCount. Image and table-name indexes later index this shorter list.
                    if (column == null)
                        continue;
                    var value = dataTable.GetValue(rowIndex, columnIndex);
                    string valueStr = value?.ToString();

                    // Formats the raw value for the current thread's culture. Any failure, such as
                    // a column name that is not a field identifier, keeps the plain ToString text.
                    try
                    {
                        valueStr = new UniqueLhFieldIdentifier(column.ColumnName).Field(true).FormatLhToUser(SecurityToken.FromThread().CultureInfo, value);
                    }
                    catch
                    {
                    }

                    // Columns named as an alias in the header mapper are flagged as header columns
                    // and excluded from the cell's second header line and body.
                    bool isHeader = headerFieldMapper != null && headerFieldMapper.Any(f => f.ColumnNameAlias.Equals(column.ColumnName));
                    var headerColumnName = column.Caption;
                    // The column's Caption, not its name, becomes the DataListColumn's Name and is
                    // shown as the field label in the body.
                    var dataListColumn = new DataListColumn(headerColumnName, valueStr, rowIndex, columnIndex) { IsHeaderInMobile = isHeader };
                    columns.Add(dataListColumn);
                }
                // New rows always start collapsed.
                var item = new ListDataItem
                {
                    DataListColumns = columns,
                    RowIndex = rowIndex,
                    ImageNameColumnIndex = imageNameColumnIndex,
                    TableNameColumnIndex = tableNameColumnIndex,
                    IsCollapsed = true,
                };
                this.dataItems.Add(item);
            }
        }
        }
        /// <summary>
        /// Card for one ListDataItem: a drop-down header with image and summary text, plus an
        /// optional body listing the remaining non-header columns.
        /// </summary>
        public class DataListCell : FieldGroupContainer
    {
        #pragma warning disable 108

        public int RowIndex { get; private set; }
        public event EventHandler ShowRecordTapped;
        #pragma warning restore 108
        /// <summary>
        /// Number of non-header columns shown in the header text; only non-header columns beyond
        /// this count go into the body.
        /// </summary>
        private const int MaxCount = 4;

        #pragma warning disable 108

        private List<DataListColumn> _dataListColumns;
        private SearchViewItemHeaderContent _headerContent;

        #pragma warning restore 108

        /// <summary>
        /// The header content is created here and read back from Header.Content when a row is
        /// bound.
        /// </summary>
        public DataListCell(): base("", new DropDownFrameHeader(new SearchViewItemHeaderContent()))
        {
            VerticalOptions = LayoutOptions.FillAndExpand;
            Padding = new Thickness(0, 0, 0, 8);
            BackgroundColor = UiConst.GroupGapColor;
        }

        #pragma warning disable 108
        /// <summary>
        /// Tapping the body animates the card and then raises ShowRecordTapped, just like the
        /// open-card button.
        /// </summary>
        private void HandleGridTouch()
        {
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            tapGestureRecognizer.Tapped += async (sender, args) =>
            {
                await AnimationHelper.AnimatePress(this, UiConst.GroupGapColor, UiConst.GroupGapColor, 0.95);
                ShowRecordTapped?.Invoke(this, args);
            };
            BodyContent.GestureRecognizers.Add(tapGestureRecognizer);
        }
        #pragma warning restore 108

        /// <summary>
        /// The image is shown only when the index falls inside the column list. The column's value
        /// is used as the image name for a 96-size cached image, with "defaultcatalog" as the
        /// fallback argument.
        /// </summary>
        private void CreateHeader(int? imageNameColumnIndex)
        {
            if(imageNameColumnIndex != null && imageNameColumnIndex.Value < _dataListColumns.Count)
            {
                var imageNameColumn = _dataListColumns[imageNameColumnIndex.Value];
                var image = new Image
                {
                    Source = Shared.Controls.DrawingContext.ImageCache.Instance().Uri(ImageCacheSize.Size96, imageNameColumn.Value, "defaultcatalog", null),
                    WidthRequest = 32,
                    HeightRequest = 32
                };
                _headerContent.Image = image;
            }

            // For values "A", "" and "B" in the first four non-header columns, the header text is
            // "A • B".
            _headerContent.HeaderText = DataListHelper.GetHeaderText(_dataListColumns, true, MaxCount);
            _headerContent.TitleLabel.TextColor = UiConst.ReadOnlyModeGroupTitleColor;
        }

        #pragma warning disable 108
        /// <summary>
        /// The column at tableNameColumnIndex holds a table number. When it parses and a view
        /// exists for it, that table's search view supplies the field labels.
        /// </summary>
        private void CreateContent(int? tableNameColumnIndex = null)
        {
            int maxCount = MaxCount;

            DefLib.Access.View.SearchView searchView = null;
            if (tableNameColumnIndex != null && tableNameColumnIndex.Value < _dataListColumns.Count)
            {
                // A value that does not parse leaves tableNr at 0, which is still passed to
                // DefView.
                int.TryParse(_dataListColumns[tableNameColumnIndex.Value].Value, out var tableNr);
                searchView = DefUtils.DefView(tableNr)?.SearchView;
            }

            var stackLayout = new StackLayout
            {
                Spacing = 0,
                Padding =new Thickness(0, 0, 0, UiConst.FieldGroupBottomPadding),
                BackgroundColor = Color.White,
            };
            // Non-header columns after the first MaxCount of them go in the body; header columns
            // are skipped wherever they are.
            for (int i = 0, nonHeaderCount = 0; i < _dataListColumns.Count; i++)
            {
                var column = _dataListColumns[i];
                // Because of short-circuit evaluation, only non-header columns increase
                // nonHeaderCount.
                if (column.IsHeaderInMobile || nonHeaderCount++ < maxCount)
                    continue;
                // Search fields are matched by the column's position i in the full list, header
                // columns included. Without a match, the column caption is used.
                var searchField = (searchView != null && (i < searchView.SearchFields.Count)) ? searchView.SearchFields[i] : null;
                var columnName = searchField == null ? column.Name : searchField.Name.ToString();
                // Columns with a null value get no label row in the body.
                if (column.Value != null)
                {
                    
                    var fieldLabel = new FieldLabel(columnName)
                    {
                        InputTransparent = true
                    };
                    var valueLabel = new Label
                    {
                        Text = column.Value,
                        TextColor = UiConst.FieldReadOnlyModeTextColor,
                        FontSize = UiConst.FieldTextFontSize,
                        FontFamily = UiConst.FieldsFontFamily,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        Margin = new Thickness(0, 2, 0, 0),
                        InputTransparent = true
                    };
                    var fieldGroup = new LabelFieldStack(fieldLabel, valueLabel);
                    fieldGroup.Children.Add(new EntryFieldSeparatorLine { IsFieldUpdatingBlocked = true, Padding = new Thickness(0, 10, 0, 0) });
                    stackLayout.Children.Add(fieldGroup);
                }
                
            }
            BodyContent = stackLayout;

            // Starts collapsed; OnBindingContextChanged then applies the item's stored state.
            IsCollapsed = true;
        }
        #pragma warning restore 108

        /// <summary>
        /// Runs whenever a ListDataItem is bound, including after the iOS tap handler reinserts an
        /// item. Each run rebuilds the header, and the body when one is needed.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            
            if (BindingContext is ListDataItem item)
            {
                UpdateData(item);
                this._dataListColumns = item.DataListColumns;
                this.RowIndex = item.RowIndex;
                // _dataListColumns and _headerContent must be set before CreateHeader and
                // CreateContent, which read them.
                this._headerContent = (SearchViewItemHeaderContent)Header.Content;
                this.CreateHeader(item.ImageNameColumnIndex);

                // A body is built only when non-header columns exceed MaxCount. For example, 7
                // columns with 1 header gives 7 > 4 + 1, so the body shows the 5th and 6th
                // non-header columns.
                if (_dataListColumns.Count > MaxCount + item.DataListColumns.Count(c => c.IsHeaderInMobile))
                {
                    this.Header.SetCollapseSwitch();
                    this.CreateContent(item.TableNameColumnIndex);
                    HandleGridTouch();
                    this.Header.SetOpenCardButton();
                    this.Header.OpenCardEventHandler = async (sender, args) => {
                        await AnimationHelper.AnimatePress(this, UiConst.GroupGapColor, UiConst.GroupGapColor, 0.95);
                        ShowRecordTapped?.Invoke(this, args);
                    };
                    // On iOS, the header tap is left to the list's ItemTapped handler, which
                    // toggles IsCollapsed and rebinds the row.
                    if (Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.UWP)
                    {
                        this.Header.HeaderTappedEventHandler = (s, e) => this.Header.Toggle();
                    }
                    IsCollapsed = item.IsCollapsed;
                }
                else
                {
                    // Without a body there is nothing to expand, so both the header tap and the
                    // open-card button open the record.
                    this.Header.SetOpenCardButton();
                    this.Header.OpenCardEventHandler = async (sender, args) =>
                    {
                        await AnimationHelper.AnimatePress(this, UiConst.GroupGapColor, UiConst.GroupGapColor, 0.95);
                        ShowRecordTapped?.Invoke(this, args);
                    };
                    this.Header.HeaderTappedEventHandler = async (sender, args) =>
                    {
                        await AnimationHelper.AnimatePress(this, UiConst.GroupGapColor, UiConst.GroupGapColor, 0.95);
                        ShowRecordTapped?.Invoke(this, args);
                    };
                }
                
            }
        }
    }
    /// <summary>
    /// One formatted cell value; Name holds the column caption, and ColumnIndex is the table
    /// column, which can differ from the position in the row's list.
    /// </summary>
    public class DataListColumn
    {
        public string Name { get; }
        public string Value { get; }
        public int RowIndex { get; set; }
        public int ColumnIndex { get; set; }
        public bool IsHeaderInMobile { get; internal set; }

        public DataListColumn(string columnName, string columnValue, int rowIndex, int columnIndex)
        {
            this.RowIndex = rowIndex;
            this.ColumnIndex = columnIndex;
            this.Name = columnName;
            this.Value = columnValue;
        }
    }
    /// <summary>
    /// Horizontal strip with a 10-unit margin to hold controls below the list; DataListHeader below
    /// is the same layout for above it.
    /// </summary>
    public class DataListFooter : StackLayout
    {
        public DataListFooter()
        {
           this.Margin = new Thickness(10);
           this.Orientation = StackOrientation.Horizontal;
           this.HorizontalOptions = LayoutOptions.FillAndExpand;
        }
    }
    public class DataListHeader : StackLayout
    {
        public DataListHeader()
        {
           this.Margin = new Thickness(10);
           this.Orientation = StackOrientation.Horizontal;
           this.HorizontalOptions = LayoutOptions.FillAndExpand;
        }
    }
    public static class DataListHelper
    {
        /// <summary>
        /// For isSecondLineHeader true, joins the first maxCount non-header values. For false,
        /// joins all header values and ignores maxCount. Empty or null values are skipped, and the
        /// rest are separated by " • ".
        /// </summary>
        public static string GetHeaderText(IReadOnlyList<DataListColumn> dataListColumns, bool isSecondLineHeader, int maxCount = int.MaxValue)
        {
            var count = Math.Min(dataListColumns.Count, maxCount);

            var headerTitleList = isSecondLineHeader
                ? dataListColumns.Where(c => !c.IsHeaderInMobile).Take(count)
                : dataListColumns.Where(c => c.IsHeaderInMobile);

            var sb = new StringBuilder();
            foreach (var headerTitelElement in headerTitleList)
            {
                if (!string.IsNullOrEmpty(headerTitelElement.Value))
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(" • ");
                    }
                    sb.Append(headerTitelElement.Value);
                }
            }

            return sb.ToString();
        }
    }

    /// <summary>
    /// Row model bound to a DataListCell. IsCollapsed persists the expanded state across rebinding,
    /// and the two nullable indexes point into DataListColumns.
    /// </summary>
    public class ListDataItem
    {
       public List<DataListColumn> DataListColumns;
       public int RowIndex;
       public bool IsCollapsed { get; set; }
       public int? ImageNameColumnIndex;
       public int? TableNameColumnIndex;
    }
}
