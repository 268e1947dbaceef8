/*
 * Enumerates the two header states of a drop-down frame: collapsed and expanded.
 */
namespace CyroTix.Mobile.UI.Controls.DropDown
{
    public enum DropDownFrameHeaderState
    {
        Collapsed,
        Expanded
    }
}
