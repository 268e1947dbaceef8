using System;

namespace CyroTix.Mobile.Model.Enum
{
    /// <summary>
    /// Tab width policy; the explicit values keep the numbers stable.
    /// </summary>
    public enum TabMode
    {
        //
        // Summary:
        //     No restrictions on tab width.
        Scrollable = 0,
        //
        // Summary:
        //     Restricted to a fixed set of preselected width.
        Fixed = 1
    }
}
