/*
 * Lays out navigation items as a grid of equal-width buttons, RowButtonCount per row, filling from
 * the bottom row upwards. Assigning NavItems rebuilds the whole grid and replaces Content, so
 * RowButtonCount must be set before that assignment to take effect.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using CyroTix.Mobile.Interface.UI;

namespace CyroTix.Mobile.UI.Controls.Navigation {
    public class NavFooterView : ContentView, INavFooter<RelativeLayout> {
        public const int DefaultFooterRowButtonCount = 3;
        private List<RelativeLayout> _navItems;
        /// <summary>
        /// Star weight of every row except the bottom one, which gets weight 1, so the rows above
        /// it are 1.5 times taller.
        /// </summary>
        public static readonly double CollapsedToNomalButtonHeightRatio = 1.5;

        public int RowButtonCount { get; set; } = DefaultFooterRowButtonCount;

        /// <summary>
        /// Holds an empty layout until NavItems is first assigned.
        /// </summary>
        public NavFooterView() {
            Content = new RelativeLayout {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
        }

        public List<RelativeLayout> NavItems {
            get => _navItems;
            set {
                var grid = new Grid {
                    ColumnSpacing = 0,
                    RowSpacing = 0,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = 0,
                };
                Content = grid;

                // The items are copied into a new list, so later changes to the caller's list do
                // not reach the stored one; null counts as empty.
                _navItems = new List<RelativeLayout>();
                if (value != null) {
                    _navItems.AddRange(value);
                }

                int navItemCount = _navItems.Count;
                if (navItemCount == 0) {
                    // With no items the grid is left without rows or columns.
                    return;
                }

                int columnCount;
                {
                    // Fewer items than RowButtonCount get one column each, so a single item spans
                    // the full width.
                    columnCount = navItemCount < RowButtonCount ? navItemCount : RowButtonCount;
                    for (int c = 0; c < columnCount; c++) {
                        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                    }
                }

                // Example: 7 items at 3 per row give ceil(7/3) = 3 rows, and 2 items give 1 row.
                int rowCount = navItemCount / RowButtonCount < 1 ? 1 :
                    (int)Math.Ceiling(navItemCount / (double)RowButtonCount);
                for (int r = 0; r < rowCount; r++) {
                    var rowHeight = r == rowCount - 1 ?
                    new GridLength(1, GridUnitType.Star) :
                    new GridLength(CollapsedToNomalButtonHeightRatio, GridUnitType.Star);
                    grid.RowDefinitions.Add(new RowDefinition
                        { Height = rowHeight });
                }

                // The column is ii modulo RowButtonCount. Rows count up from the bottom: with 7
                // items at 3 per row, items 0-2 go to row 2, items 3-5 to row 1, and item 6 to row
                // 0, column 0.
                for (int ii = 0; ii < _navItems.Count; ii++) {
                    var item = _navItems[ii];
                    grid.Children.Add(item);
                    Grid.SetColumn(item, ii - (ii / RowButtonCount * RowButtonCount));
                    int rowIndex = (int)Math.Ceiling((ii + 1) / (double)RowButtonCount);
                    Grid.SetRow(item, rowCount - (rowIndex > rowCount ? rowCount : rowIndex));
                }
            }
        }

        /// <summary>
        /// Explicit interface member that forwards to the view's own BackgroundColor.
        /// </summary>
        Color INavFooter<RelativeLayout>.BackgroundColor { get => BackgroundColor; set => BackgroundColor = value; }
    }
}
