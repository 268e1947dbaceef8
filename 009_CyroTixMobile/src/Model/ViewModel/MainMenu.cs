/*
 * Describes a menu as a bindable list of items, each holding only bindable display text.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace CyroTix.Mobile.Model.ViewModel
{
    public class Menu : BindableObject
    {
        /// <summary>
        /// Items starts null, so a view bound before assignment sees no list; replacing the list
        /// notifies bindings, while in-place edits do not.
        /// </summary>
        public static readonly BindableProperty ItemsProperty = BindableProperty.Create(
            "Items", typeof(List<DmsMenuItem>), typeof(Menu), null);

        public List<DmsMenuItem> Items
        {
            get => (List<DmsMenuItem>) GetValue(ItemsProperty);
            set => SetValue(ItemsProperty, value);
        }
    }
    
    public class DmsMenuItem : BindableObject
    {
        public static readonly BindableProperty ItemTextProperty = BindableProperty.Create(
            "ItemText", typeof(string), typeof(DmsMenuItem), null);

        public string ItemText
        {
            get => (string) GetValue(ItemTextProperty);
            set => SetValue(ItemTextProperty, value);
        }
    }
}
