/*
 * Renders a DataTableSurrogate as a scrollable table: a hidden header, a grid whose first row
 * holds column captions and whose later rows hold cell text, and a footer. When paging settings
 * are given, the footer gets a paging control. Taps on captions and cells are relayed through
 * ColumnTapped and CellTapped with the original sender. Refresh rewrites cell values in place and
 * relies on the child order that CreateContent produced.
 */
using System;
using Xamarin.Forms;
using CyroTix.Toolkit.Serialization;
using CyroTix.Mobile.UI.Pages.Card.Model;
using CyroTix.Mobile.UI.Pages.Card;
using CyroTix.Mobile.UI.Settings;
using CyroTix.Mobile.Helper.UI;
using CyroTix.Mobile.Interface.UI;
using CyroTix.Mobile.UI.Controls.DataGrid;
using CyroTix.Mobile.UI.Pages;
using CyroTix.Selection.Common.Data;
using CyroTix.Mobile.UI.Controls.InputGroup;
using CyroTix.Framework.Json;
using CyroTix.DefLib.Access;
using CyroTix.DefLib.Access.View;
using CyroTix.Framework.Global.Cryptography.Hash;

namespace CyroTix.Mobile.UI.Controls.DataGrid
{
    public class DataGrid : StackLayout
    {
        public event EventHandler CellTapped;
        public event EventHandler ColumnTapped;

        public DataGridHeader Header { get; set; }

        public DataGridFooter Footer { get; set; }

        public PagingControl Pager { get; set; }

        private readonly Grid _columns = new Grid();
        /// <summary>
        /// Holds every caption and cell, added column by column: each column's caption first, then
        /// its cells in row order.
        /// </summary>
        private readonly Grid _content = new Grid();

        public DataGrid(DataTableSurrogate dataTable, PagingSettings pagingSettings = null)
        {
            Margin = new Thickness(20);

            Header = new DataGridHeader();
            Children.Add(Header);
            // The header is added first so it sits above the table, but it starts hidden.
            Header.IsVisible = false;

            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.FillAndExpand;

            CreateContent(dataTable);

            // A vertical scroll inside a horizontal scroll lets wide tables pan sideways while
            // rows scroll up and down.
            var outerScroll = new ScrollView
            {
                Orientation = ScrollOrientation.Horizontal,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            var innerScroll = new ScrollView
            {
                Orientation = ScrollOrientation.Vertical,
                Content = _content
            };
            var scrollLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            scrollLayout.Children.Add(innerScroll);
            outerScroll.Content = scrollLayout;
            Children.Add(outerScroll);

            Footer = new DataGridFooter();
            Children.Add(Footer);

            if (pagingSettings == null)
            {
                return;
            }

            if (Pager == null)
            {
                Pager = new PagingControl(pagingSettings)
                {
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.Center
                };
                // Inserted at index 0 so the pager comes before any other footer children.
                Footer.Children.Insert(0, Pager);
            }
            Pager.CurrentPage = pagingSettings.CurrentPage;
        }

        /// <summary>
        /// Row 0 holds captions and record r goes to row r+1. With 2 columns and 3 records, the
        /// children are caption0, three cells, caption1 and three cells: 8 in total.
        /// </summary>
        public void CreateContent(DataTableSurrogate dataTable)
        {
            for (int columnIndex = 0; columnIndex < dataTable.ColumnCount; columnIndex++)
            {
                var column = new DataGridColumn(dataTable.DataColumnSurrogates[columnIndex].Caption, Color.Gray);
                column.Tapped += (sender, args) => ColumnTapped?.Invoke(sender, args);
                Grid.SetColumn(column, columnIndex);
                Grid.SetRow(column, 0);
                Grid.SetColumnSpan(column, 1);
                _content.Children.Add(column);

                if (columnIndex == 0)
                {
                    column.Margin = new Thickness(0);
                }

                for (int rowIndex = 0; rowIndex < dataTable.RecordCount; rowIndex++)
                {
                    var cell = new DataGridCell(dataTable.GetValue(rowIndex, columnIndex)?.ToString(), columnIndex, rowIndex);
                    cell.Tapped += (sender, args) => CellTapped?.Invoke(sender, args);

                    if (columnIndex == 0)
                    {
                        // Cells in the first column are pulled up 7 units; the first caption's
                        // margin is cleared.
                        cell.Margin = new Thickness(0, -7, 0, 0);
                    }

                    Grid.SetColumn(cell, columnIndex);
                    Grid.SetRow(cell, rowIndex + 1);
                    Grid.SetColumnSpan(cell, 1);
                    Grid.SetRowSpan(cell, 1);
                    _content.Children.Add(cell);
                }

                _content.Children[0].Margin = new Thickness(0);
            }
        }

        /// <summary>
        /// Expects the same column and record counts as the table given to CreateContent, because
        /// childIndex walks the children in that order.
        /// </summary>
        public void Refresh(DataTableSurrogate dataTable)
        {
            int childIndex = 0;
            for (int columnIndex = 0; columnIndex < dataTable.ColumnCount; columnIndex++)
            {
                // The step at -1 matches each column's caption child, which the DataGridCell test
                // skips, so only cells are rewritten.
                for (int rowIndex = -1; rowIndex < dataTable.RecordCount; rowIndex++)
                {
                    if (_content.Children[childIndex++] is DataGridCell cell)
                    {
                        cell.Value = dataTable.GetValue(rowIndex, columnIndex)?.ToString();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Padded horizontal stack used as the table's footer; the pager is inserted into it when
    /// paging is on.
    /// </summary>
    public class DataGridFooter : StackLayout
    {
        public DataGridFooter()
        {
            Margin = new Thickness(10);
            Orientation = StackOrientation.Horizontal;
            HorizontalOptions = LayoutOptions.FillAndExpand;
        }
    }

    public class DataGridHeader : StackLayout
    {
        public DataGridHeader()
        {
            Margin = new Thickness(10);
            Orientation = StackOrientation.Horizontal;
            HorizontalOptions = LayoutOptions.FillAndExpand;
        }
    }
}
