/*
 * Shows menu items in a ListView, copying its colour, font and size settings onto each item when
 * Items is assigned and repainting items as the choice changes. Callers set the styling first,
 * then assign Items, then call CalculateListViewWidth to size the control to the widest title and
 * the row count. Both the tap and selection paths reset the item remembered in _prevSelected to
 * normal colours before highlighting the new one, and both raise MenuItemSelected; only the tap
 * path also raises MenuItemTapped.
 */
using CyroTix.Framework.Logging;
using CyroTix.Mobile.Dependency;
using CyroTix.Mobile.Helper.UI;
using CyroTix.Mobile.Interface.Helper;
using CyroTix.Mobile.Model.ViewModel;
using CyroTix.Mobile.UI.Controls.Primitive;
using CyroTix.Mobile.UI.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Unity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyroTix.Mobile.UI.Controls.Menu
{
    public partial class ContextMenu : ContentView
    {
        /// <summary>
        /// Resolved once when the type is first used, so the container must already be able to
        /// supply ITextMeter by then.
        /// </summary>
        private static readonly ITextMeter TextMeter = Bootstrapper.Container.Resolve<ITextMeter>();

        public ContextMenu(int? rowHeight = null)
        {
            InitializeComponent();

            BackgroundColor = Color.Transparent;

            // A null row height leaves the list view's own setting untouched.
            if (rowHeight != null)
            {
                ListView.RowHeight = rowHeight.Value;
            }

            ListView.ItemSelected += ItemSelected;
        }

        public ListView ListView => ContextMenuListView;

        public Color Background { get; set; } = Color.Gray;

        public Color TextColor { get; set; } = Color.Black;

        public Color SelectedItemBackground { get; set; } = Color.White;

        public Color FocusedItemBackground { get; set; } = Color.White;

        public Color SelectedItemTextColor { get; set; } = Color.White;

        public Color SeparatorColor { get; set; } = Color.White;

        public double FontSize { get; set; }

        public string FontFamily { get; set; }

        public int RowHeight
        {
            get => ListView.RowHeight;
            set => ListView.RowHeight = value;
        }

        public int IconHeight { get; set; }

        private ContextMenuItem _prevSelected;

        /// <summary>
        /// Styling is copied onto items only at assignment, so later changes to Background,
        /// FontSize or the other properties do not reach items already shown.
        /// </summary>
        public List<ContextMenuItem> Items
        {
            get
            {
                try
                {
                    // Returns a fresh list of the ContextMenuItem entries in the source, skipping
                    // any other objects; on an exception it logs and falls back to an empty list.
                    return ListView.ItemsSource is null
                        ? new List<ContextMenuItem>()
                        : ListView.ItemsSource.OfType<ContextMenuItem>().ToList();
                }
                catch (Exception ex)
                {
                    LogWrapper.LogException(ex, "ContextMenu.Items_get");
                }

                return new List<ContextMenuItem>();
            }
            set
            {
                // Assigning null keeps the current items and list styling.
                if (value == null)
                {
                    return;
                }

                var items = value;

                foreach (var item in items)
                {
                    item.BackgroundColor = Background;
                    item.TextColor = TextColor;
                    // The larger of the two sizes becomes the row height and the smaller the icon
                    // height; for example RowHeight 40 and IconHeight 24 give rows of 40 and icons
                    // of 24.
                    item.RowHeight = Math.Max(RowHeight, IconHeight);
                    item.IconHeight = Math.Min(RowHeight, IconHeight);
                    item.FontSize = FontSize;
                    item.FontFamily = FontFamily;
                }

                ListView.ItemsSource = items;
                ListView.SeparatorColor = SeparatorColor;
                ListView.BackgroundColor = Background;
            }
        }

        public event EventHandler<ItemTappedEventArgs> MenuItemTapped;

        public event EventHandler<SelectedItemChangedEventArgs> MenuItemSelected;

        public void CalculateListViewWidth()
        {
            var widestItemTextWidth = 0.0;
            var thisRowHeight = RowHeight;

            // Each read of Items rebuilds the list from the source, so the loop and both height
            // lines each enumerate it again.
            foreach (var menuItem in Items)
            {
                var requestTextSize = TextMeter.MeasureTextSize(
                    menuItem.Title,
                    FontSize,
                    FontFamily);

                //iconwidth is equal to the height of the row
                widestItemTextWidth = Math.Max(widestItemTextWidth, (thisRowHeight) + requestTextSize.Width);
            }

            // Example: RowHeight 40 with titles measuring 60 and 100 gives a list width of 140,
            // and left and right padding of 8 each make the control 156 wide; three rows give a
            // list height of 120.
            ListView.WidthRequest = widestItemTextWidth;
            WidthRequest = widestItemTextWidth + Padding.Left + Padding.Right;

            ListView.HeightRequest = Items.Count * thisRowHeight;
            HeightRequest = (Items.Count * thisRowHeight) + Padding.Top + Padding.Bottom;
        }

        private async void ItemTapped(object sender, EventArgs e)
        {
            if (_prevSelected != null)
            {
                _prevSelected.BackgroundColor = Background;
                _prevSelected.TextColor = TextColor;
            }

            var item = (e as TappedEventArgs)?.Parameter;

            if (item is ContextMenuItem selectedItem)
            {
                selectedItem.BackgroundColor = FocusedItemBackground;
                selectedItem.TextColor = SelectedItemTextColor;

                // The focused colour stays for 50 ms as tap feedback before the item switches to
                // the selected colour.
                await Task.Delay(50);

                selectedItem.BackgroundColor = SelectedItemBackground;
                selectedItem.TextColor = SelectedItemTextColor;
                ListView.SelectedItem = _prevSelected = selectedItem;

                MenuItemSelected?.Invoke(sender, new SelectedItemChangedEventArgs(selectedItem));
                MenuItemTapped?.Invoke(sender, new ItemTappedEventArgs(null, selectedItem));
            }
        }

        private void ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            ListView.ItemSelected -= ItemSelected;

            if (_prevSelected != null)
            {
                _prevSelected.BackgroundColor = Background;
                _prevSelected.TextColor = TextColor;
            }

            if (!(e.SelectedItem is ContextMenuItem item))
            {
                return;
            }

            item.BackgroundColor = SelectedItemBackground;
            item.TextColor = SelectedItemTextColor;
            _prevSelected = item;

            MenuItemSelected?.Invoke(sender, e);
        }
    }
}
