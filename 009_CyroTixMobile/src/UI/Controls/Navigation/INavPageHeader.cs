/*
 * Describes a page header view with visibility toggles for home, back and menu, a menu image and a
 * title. It also has a read-only height and a back-tap handler with an event-handler signature.
 */
using System;
using Xamarin.Forms;

namespace CyroTix.Mobile.UI.Controls.Navigation
{
    public interface INavPageHeader
    {
        View HeaderControl { get; }

        bool HomeIsVisible { get; set; }

        bool IsHomeActive { set; }

        bool BackIsVisible { get; set; }

        bool MenuIsVisible { get; set; }

        ImageSource MenuImageSource { get; set; }

        string Title { get; set; }

        double Height { get; }

        void OnBackTapped(object sender, EventArgs args);
    }
}
