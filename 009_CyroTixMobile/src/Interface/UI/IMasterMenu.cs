/*
 * Describes a styled menu over a list of BindableObject items, backed by a ListView. It has font,
 * row and icon settings, plus colours for normal, disabled, selected and focused items.
 */
using CyroTix.Mobile.Model.ViewModel;
using System.Collections.Generic;
using Xamarin.Forms;

namespace CyroTix.Mobile.Interface.UI
{
    public interface IMasterMenu<TItem> where TItem : BindableObject
    {
        double FontSize { get; set; }
        string FontFamily { get; set; }
        int RowHeight { get; set; }
        int IconHeight { get; set; }
        int IconWidth { get; set; }
        bool IconIsVisible { get; set; }
        Color Background { get; set; }
        Color TextColor { get; set; }
        Color DisabledItemTextColor { get; set; }
        Color DisabledItemBackground { get; set; }
        /// <summary>
        /// Both the previous and the current selection are read-only here, so a selection change
        /// goes through SetSelectedItem.
        /// </summary>
        TItem SelectedPrevItem { get; }
        TItem SelectedItem { get; }
        Color SelectedItemBackground { get; set; }
        Color FocusedItemBackground { get; set; }
        Color SelectedItemTextColor { get; set; }
        Color SeparatorColor { get; set; }
        List<TItem> Items { get; set; }
        ListView ListView { get; }

        void SetSelectedItem(TItem item, bool reload = false);

        /// <summary>
        /// Taps and selection changes are reported through separate events.
        /// </summary>
        event System.EventHandler<ItemTappedEventArgs> MenuItemTapped;

        event System.EventHandler<SelectedItemChangedEventArgs> MenuItemSelected;

        event PropertyChangingEventHandler PropertyChanging;
    }
}
