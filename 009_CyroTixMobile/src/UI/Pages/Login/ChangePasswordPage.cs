namespace CyroTix.Mobile.UI.Pages.Login
{
    using Settings;

    using Xamarin.Forms;

    /// <summary>
    /// Modal page pushed from the sign-in when the password has expired; it hosts the
    /// <see cref="ChangePasswordView"/>, which pops the page again on cancel or success.
    /// </summary>
    public class ChangePasswordPage : ContentPage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ChangePasswordPage"/> class.
        /// </summary>
        /// <param name="userId">The user whose password expired.</param>
        /// <param name="clientId">The tenant of the sign-in.</param>
        /// <param name="installId">The install id of the sign-in.</param>
        /// <param name="navigation">The navigation the page was pushed on.</param>
        public ChangePasswordPage(string userId, int clientId, string installId, INavigation navigation)
        {
            BackgroundColor = UiConst.LoginBackgroundColor;
            Content = new ScrollView
            {
                Content = new ChangePasswordView(userId, clientId, installId, navigation)
            };
        }
    }
}
