/*
 * A content view that wraps a SignaturePad drawing surface and is built for a host NavPage.
 * StaticButtons gives the host a Clear button and a Save button bound to this instance. Clear
 * wipes the strokes. Save raises OnSaveSignature with the pad as sender and then navigates back
 * from the host page. Both handlers log any exception and show a warning alert only when a host
 * page is set.
 */
using System;
using System.Collections.Generic;
using CyroTix.Mobile.Helper.Extensions;
using CyroTix.Mobile.Helper.UI;
using CyroTix.Mobile.Interface.UI;
using CyroTix.Mobile.Model;
using CyroTix.Mobile.UI.Pages;
using CyroTix.Mobile.UI.Settings;
using static CyroTix.Mobile.UI.Settings.UiResource;
using CyroTix.Framework.Logging;
using Xamarin.Forms;

namespace CyroTix.Mobile.UI.Controls.Signature
{
    // ReSharper disable once PartialTypeWithSinglePart
    public partial class SignatureView : ContentView, IContentView
    {
        #region Public Events

        /// <summary>
        /// The sender is the SignaturePadView itself rather than this view, so subscribers can read
        /// the drawn strokes from it.
        /// </summary>
        public event EventHandler OnSaveSignature;

        #endregion Public Events

        #region Private Fields

        /// <summary>
        /// Assigned by GetContent during construction; ClearTapped and SaveTapped both rely on it
        /// being set.
        /// </summary>
        private SignaturePad.Forms.SignaturePadView _signature;

        #endregion Private Fields

        #region Public Constructors

        public SignatureView(NavPage containerPage)
        {
            InitializeComponent();

            // Kept so Save can navigate back from it and failures can show an alert on it; when it
            // is null, alerts are skipped.
            ContainerPage = containerPage;

            Content = GetContent();
        }

        #endregion Public Constructors

        #region Public Properties

        public NavPage ContainerPage { get; set; }

        /// <summary>
        /// A new list is built on every read; each button is bound to this instance's handlers.
        /// </summary>
        public List<CustomButtonModel> StaticButtons
        {
            get
            {
                var buttons = new List<CustomButtonModel>
                {
                    new CustomButtonModel("Clear", "CyroTix.Mobile.Resources.card_delete.png", ClearTapped),
                    new CustomButtonModel("Save", "CyroTix.Mobile.Resources.save.png", SaveTapped),
                };

                return buttons;
            }
        }

        #endregion Public Properties

        #region Private Methods

        /// <summary>
        /// As an async void handler it catches its own exceptions, so a failed animation or clear
        /// is logged instead of escaping.
        /// </summary>
        private async void ClearTapped(object s, EventArgs e)
        {
            try
            {
                await AnimationHelper.AnimatePress(s);

                _signature.Clear();
            }
            catch (Exception ex)
            {
                LogWrapper.LogException(ex, "unable to clean the signature, Method: ClearTapped");

                if (ContainerPage != null)
                    AlertHelper.DisplayAlert(ContainerPage, DisplayMessage.AlertWarningTitle, DisplayMessage.DocumentsUploadFileFailed, null, DisplayMessage.AlertCancelText);
            }
        }

        private View GetContent()
        {
            _signature = new SignaturePad.Forms.SignaturePadView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                StrokeWidth = 4,
                StrokeColor = Color.Black,
                SignatureLineColor = Color.FromHex("#3A9CCE"),
                CaptionText = "",
                ClearText = "",
            };
            // The caption and clear texts are empty, which leaves the pad's own labels blank;
            // clearing goes through the Clear button instead.
            _signature.PromptText = "Sign Here";

            _signature.SignatureLine.IsVisible = true;
            _signature.SignatureLine.Margin = new Thickness(0, 0, 0, 50);

            return _signature;
        }

        private async void SaveTapped(object s, EventArgs e)
        {
            try
            {
                await AnimationHelper.AnimatePress(s);

                // The event is raised before navigating back, so subscribers read the pad while it
                // is still shown. If a subscriber throws, navigation is skipped and the catch
                // block runs.
                OnSaveSignature?.Invoke(_signature, e);

                NavigationHelper.Back(ContainerPage);
            }
            catch (Exception ex)
            {
                LogWrapper.LogException(ex, "unable to save the signature, Method: SaveTapped");

                if (ContainerPage != null)
                    AlertHelper.DisplayAlert(ContainerPage, DisplayMessage.AlertWarningTitle, DisplayMessage.DocumentsUploadFileFailed, null, DisplayMessage.AlertCancelText);
            }
        }

        #endregion Private Methods
    }
}
