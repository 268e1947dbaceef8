namespace CyroTix.Mobile.Helper.UI
{
    /// <summary>
    ///  AlertHelper.
    /// </summary>
    using System;

    using Xamarin.Forms;

    using CyroTix.Mobile.Interface.Service;
    using CyroTix.Mobile.UI.Controls.Alert;

    /// <summary>
    /// AlertHelper.
    /// </summary>
    public static class AlertHelper
    {
        #region Properties

        /// <summary>
        /// Gets or sets the dialog service.
        /// </summary>
        /// <value>The dialog service.</value>
        private static IDialogService DialogService { get; }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes static members of the <see cref="AlertHelper"/> class.
        /// </summary>
        static AlertHelper()
        {
            // Resolved once per app run; the service must be registered before AlertHelper is
            // first used.
            DialogService = DependencyService.Get<IDialogService>();
        }

        #endregion

        #region Methods

        /// <summary>
        /// DisplayAlert.
        /// </summary>
        /// <param name="page">Page.</param>
        /// <param name="title">Title.</param>
        /// <param name="message">Message.</param>
        /// <param name="yesText">YesText.</param>
        /// <param name="noText">NoText.</param>
        /// <param name="yesAction">YesAction.</param>
        /// <param name="noAction">NoAction.</param>
        public static void DisplayAlert(this Page page, string title = null, string message = null, string yesText = null, string noText = null, Action yesAction = null, Action noAction = null)
        {
            DisplayAlert(page, title, message, yesText, noText, yesAction, noAction, true);
        }

        /// <summary>
        /// Shows the alert; when canRetry is set, a failed display is tried once more.
        /// </summary>
        private static async void DisplayAlert(Page page, string title, string message, string yesText, string noText, Action yesAction, Action noAction, bool canRetry)
        {
            // A null page silently shows nothing and runs neither action.
            if (page == null)
            {
                return;
            }

            // Hides the loading overlay so the alert is not hidden behind it.
            LoadingView.Instance?.Hide();

            var shown = false;
            try
            {
                // Without a yes text only a single button shows, and neither action runs.
                if (string.IsNullOrEmpty(yesText))
                {
                    await page.DisplayAlert(title, message, noText ?? "Cancel");
                    return;
                }

                // Two-button alert: the no text defaults to "No", and the result picks which
                // action runs.
                var result = await page.DisplayAlert(title, message, yesText, noText ?? "No");
                shown = true;

                if (result)
                {
                    yesAction?.Invoke();
                }
                else
                {
                    noAction?.Invoke();
                }
            }
            catch (Exception) when (!shown)
            {
                // Retries the display once with the same arguments and is not awaited; a
                // repeated failure is dropped, and an action's exception is not caught.
                if (canRetry)
                    DisplayAlert(page, title, message, yesText, noText, yesAction, noAction, false);
            }
        }

        /// <summary>
        /// Displays the threebutton dialog.
        /// </summary>
        /// <param name="title">Title.</param>
        /// <param name="message">Message.</param>
        /// <param name="yesText">Yes text.</param>
        /// <param name="noText">No text.</param>
        /// <param name="cancelText">Cancel text.</param>
        /// <param name="yesAction">Yes action.</param>
        /// <param name="noAction">No action.</param>
        /// <param name="cancelAction">Cancel action.</param>
        public static void DisplayThreebuttonDialog(string title = null, string message = null, string yesText = "Yes", string noText = "No", string cancelText = "Cancel", Action yesAction = null, Action noAction = null, Action cancelAction = null)
        {
            DialogService.DisplayThreebuttonDialog(title, message, yesText, noText, cancelText, yesAction, noAction, cancelAction);
        }

        #endregion
    }
}
