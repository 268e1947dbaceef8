using System;
using System.Linq;

namespace CyroTix.Mobile.Model.Enum
{
    /// <summary>
    /// Mask types for the progress HUD; values 0 to 3 are explicit, so reordering keeps the stored
    /// numbers.
    /// </summary>
    public enum ProgressMaskType
    {
        //
        // Summary:
        //     This is the default mask type. The black dim_layer appears when a progress HUD is
        //     displayed and prevents the user from tapping controls in the background while
        //     the HUD is displayed.
        Black = 0,
        //
        // Summary:
        //     This is the same as a black dim_layer, but a less intense gradient fill style is
        //     applied and doesn't extend to the whole screen.
        Gradient = 1,
        //
        // Summary:
        //     Clear dim_layer means that the user can still interact with the controls in the
        //     background underneath the dim_layer.
        Clear = 2,
        //
        // Summary:
        //     No mask will be shown when this type is used.
        None = 3
    }
}
