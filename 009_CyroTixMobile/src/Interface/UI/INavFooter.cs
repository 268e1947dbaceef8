/*
 * Describes a footer with a background colour and a list of navigation items of any type.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace CyroTix.Mobile.Interface.UI
{
    public interface INavFooter<TItem>
    {
        Color BackgroundColor { get; set; }
        List<TItem> NavItems { get; set; }
    }
}
