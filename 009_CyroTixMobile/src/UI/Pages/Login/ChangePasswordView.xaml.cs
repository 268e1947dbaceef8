/*
 * Collects the old password, a new password and its confirmation, checks the new one locally, and
 * then asks the rights API to change it. The constructor keeps the user, client and install ids
 * and the navigation used to close the view, then fills the localized labels. OnLoginClick stops
 * at the first failed check and shows its message in LoginInfo. A server message also keeps the
 * view open, while success clears the rights cache and pops the modal page, as cancel does.
 */
using System.Linq;
using CyroTix.Framework.Session;
using CyroTix.Mobile.Interface.UI;
using CyroTix.Mobile.UI.Controls.Alert;
using CyroTix.Mobile.UI.Pages.Overview;
using CyroTix.Mobile.UI.Settings;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Toolkit.Util;
using CyroTix.MultiLang;
using Unity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZalneVio.Common.RightContext;
using ZalneVio.Common.Util;

namespace CyroTix.Mobile.UI.Pages.Login
{
    using System;

    public partial class ChangePasswordView : ContentView
    {
        private readonly string _userId;
        private readonly int _clientId;
        private readonly string _installId;
        private readonly INavigation _navigation;

        /// <summary>
        /// userId and installId may be null; OnLoginClick then falls back to the ids on the
        /// thread's security token.
        /// </summary>
        public ChangePasswordView(string userId, int clientId, string installId, INavigation navigation)
        {
            _userId = userId;
            _clientId = clientId;
            _installId = installId;
            _navigation = navigation;
            InitializeComponent();

            VerticalOptions = LayoutOptions.Start;
            HorizontalOptions = LayoutOptions.FillAndExpand;

            TitleLabel.Text = LangHelper.T("7617#Ihr Passwort ist abgelaufen und muss geändert werden.");
            CancelButton.Text = LangHelper.T("358#Cancel");
            LoginButton.Text = LangHelper.T("3296#Anmelden");
            // Translated labels are passed through FirstLetterToUpper so that each one starts with
            // a capital letter.
            OldPassword.LabelText = FirstLetterToUpper(LangHelper.T("1422#Altes Passwort"));
            NewPassword.LabelText = FirstLetterToUpper(LangHelper.T("1423#Neues Passwort"));
            ConfirmPassword.LabelText = FirstLetterToUpper(LangHelper.T("1424#Passwort bestätigen"));
            LoginButton.Text = FirstLetterToUpper(LangHelper.T("178#Verwenden"));
            LoginInfo.Label.LineBreakMode = LineBreakMode.WordWrap;

        }

        /// <summary>
        /// Upper-cases only the first character and keeps the rest, so "neues Passwort" becomes
        /// "Neues Passwort"; it needs a non-empty string, because First throws on an empty one.
        /// </summary>
        private string FirstLetterToUpper(string source)
        {
            return source.First().ToString().ToUpper() + source.Substring(1);
        }

        private void OnLoginClick(object sender, EventArgs e)
        {
            // The token serves only as a fallback for the ids and to decide whether the rights
            // cache is cleared.
            var token = SecurityToken.FromThread();
            // A null result means the new password meets the guidelines; anything else is shown as
            // returned.
            var violatedGuidelineKey = RightsUtil.CheckPasswordGuideLines(NewPassword.Password, _userId, _installId);
            if (violatedGuidelineKey != null)
            {
                LoginInfo.Text = violatedGuidelineKey;
                return;
            }
            if (NewPassword.Password != ConfirmPassword.Password)
            {
                LoginInfo.Text = LangHelper.T("3226#Die Passwortwiederholung war nicht korrekt. Geben Sie das Passwort erneut ein.");
                return;
            }

            if (OldPassword.Password == NewPassword.Password)
            {
                LoginInfo.Text = LangHelper.T("7618#Das angegebene Passwort darf nicht identisch mit ihrem bisherigen Passwort sein.");
                return;
            }

            // The new password is sent as a plain hash, and the old one as a transport hash built
            // with the salt fetched from the rights API.
            string newPasswordHash = Util.ComputeHash(NewPassword.Password);
            var result = CallableFactory.Call<IRightsApiExtended>().ChangePassword(
                _installId ?? token.InstallId,
                Util.GetProductVersion().ToString(), _clientId, _userId ?? token.UserId,
                Util.BuildTransportHash(OldPassword.Password, CallableFactory.Call<IRightsApi>().Salt()),
                newPasswordHash, true);
            // A non-empty message means the change failed: it is translated, the old password is
            // cleared so it must be retyped, and the view stays open.
            if (!string.IsNullOrEmpty(result.Message))
            {
                LoginInfo.Text = LangHelper.T(result.Message);
                OldPassword.Password = string.Empty;
                return;
            }

            if (token != null)
            {
                RightsUtil.ClearRightsCache();
            }

            Close();
        }

        void OnCancelClick(object sender, EventArgs e)
        {
            Close();
        }

        private void Close()
        {
            _navigation.PopModalAsync();
        }
    }
}
