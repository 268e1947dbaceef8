/*
 * Wraps a new Login tabbed page as the root of a navigation page.
 */
namespace CyroTix.Mobile.UI.Pages.Login
{
    using Controls.Primitive;

    public class LoginPage : CustomNavigationPage
    {
        public LoginPage() : base(new Login())
        {
        }
    }
}
