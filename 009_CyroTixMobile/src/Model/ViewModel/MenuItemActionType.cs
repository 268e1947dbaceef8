/*
 * Enumerates three menu item action kinds, the first of which is a tapped action.
 */
namespace CyroTix.Mobile.Model.ViewModel
{
    public enum MenuItemActionType
    {
        TappedAction,
        Trans,
        UTrans
    }
}
