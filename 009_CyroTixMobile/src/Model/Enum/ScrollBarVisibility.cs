using System;

namespace CyroTix.Mobile.Model.Enum
{
    //
    // Summary:
    //     An enumeration that determines the visibility of scrolling user interface elements.
    public enum ScrollBarVisibility
    {
        //
        // Summary:
        //     Scrolling is disabled and the scrollbars are not visible.
        Disabled = 0,
        //
        // Summary:
        //     The scrollbars are visible when the content is scrollable.
        Auto = 1,
        //
        // Summary:
        //     The scrollbars are not visible but enabled. Remarks: This option is not supported
        //     on Android.
        Hidden = 2,
        //
        // Summary:
        //     The scrollbars are shown even if there is no overflow, ie. everything shows.
        Visible = 3
    }
}
