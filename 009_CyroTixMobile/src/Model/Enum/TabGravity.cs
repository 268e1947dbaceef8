using System;

namespace CyroTix.Mobile.Model.Enum
{
    /// <summary>
    /// Tab width strategy; it pairs with TabMode, where Fill suits Fixed and Center suits
    /// Scrollable.
    /// </summary>
    public enum TabGravity
    {
        //
        // Summary:
        //     All tabs are the same width. This is an ideal set-up for tab modes fixed. There
        //     is no equivalent for iOS.
        Fill = 0,
        //
        // Summary:
        //     All tabs are sized to fit their content width. This is an ideal set-up for tab
        //     modes scrollable. There is no equivalent for iOS.
        Center = 1
    }
}
