/*
 * Enumerates document actions with the explicit values 0 to 4.
 */
namespace CyroTix.Mobile.UI.Controls.Document
{
    public enum DocumentAction
    {
        Checkout = 0,
        Checkin = 1,
        Publish = 2,
        ChangeVersion = 3,
        Category = 4
    }
}
