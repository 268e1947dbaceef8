/*
 * A search bar laid out as one horizontal row: a text entry, a one-unit divider, a QR-code icon
 * and a clear icon. Placeholder and Text read and write the entry directly, and every change to
 * the entry's text is raised again through TextChanged. Tapping the QR icon checks camera
 * permission, opens a scan page modally and writes a non-empty scan result into the entry. Tapping
 * the clear icon empties the entry, which also raises TextChanged.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using CyroTix.Mobile.Helper.Extensions;
using CyroTix.Mobile.Helper.Permission;
using CyroTix.Mobile.Helper.UI;
using CyroTix.Mobile.UI.Controls.Primitive;
using CyroTix.Mobile.UI.Pages;
using CyroTix.Mobile.UI.Settings;
using Xamarin.Forms;

namespace CyroTix.Mobile.UI.Controls.Search
{
    [SuppressMessage("ReSharper", "PartialTypeWithSinglePart")]
    // ReSharper disable once InconsistentNaming
    public class CustomSearch : StackLayout
    {
        #region Private Fields

        /// <summary>
        /// The only text input in the control, created in the constructor; Placeholder, Text and
        /// both icon handlers all act on it.
        /// </summary>
        private readonly CustomEntry _customEntry;

        #endregion Private Fields

        #region Public Events

        /// <summary>
        /// Raised for every change to the inner entry's text, including changes made by a QR scan
        /// result or the clear icon, not just typing.
        /// </summary>
        public event EventHandler<TextChangedEventArgs> TextChanged;

        #endregion Public Events

        #region Public Properties

        public string Placeholder
        {
            get => _customEntry.Placeholder;
            set => _customEntry.Placeholder = value;
        }

        public string Text
        {
            get => _customEntry.Text;
            set => _customEntry.Text = value;
        }

        #endregion Public Properties

        #region Public Constructors

        public CustomSearch()
        {
            HeightRequest = 50;
            Orientation = StackOrientation.Horizontal;
            BackgroundColor = Color.White;
            // A negative top margin of 5 pulls the whole row up by 5 into the space above it.
            Margin = new Thickness(0, -5, 0, 0);
            _customEntry = new CustomEntry
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(2, 5, -5, 0),
                FontSize = 16,
                TextColor = Color.Black,
                BackgroundColor = Color.White,
                HeightRequest = 48,
                SpellChecking = false,
                Autocapitalization = false,
                Autocorrection = false
            };

            // Re-raised with this control as sender, so subscribers see the CustomSearch and not
            // the inner entry.
            _customEntry.TextChanged += (sender, args) => { TextChanged?.Invoke(this, args); };

            Children.Add(_customEntry);

            // A one-unit-wide vertical line in the search header color that separates the entry
            // from the icons.
            var vLine = new BoxView
            {
                WidthRequest = 1,
                VerticalOptions = LayoutOptions.Fill,
                BackgroundColor = UiConst.SearchHeaderBackgroundColor
            };
            Children.Add(vLine);

            var qrCodeImage = new Image
            {
                HeightRequest = 30,
                WidthRequest = 30,
                Margin = new Thickness(4, 5, 15, 5),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Source = UiConst.LoadMobileResourceImage("CyroTix.Mobile.Resources.Qr.qrcode.png")
            };
            // On each tap, the press animation finishes before the permission check, and the scan
            // page opens only if permission is granted.
            var qrCodeTapGesture = new TapGestureRecognizer();
            qrCodeTapGesture.Tapped += async (a, b) =>
            {
                await AnimationHelper.AnimatePress(qrCodeImage);

                //ios需要手動申請
                var canCamera = await PermissionManager.CheckPermission(PermissionType.Camera);
                // If camera permission is refused, no page opens and the current text is left
                // unchanged.
                if (!canCamera) return;

                // A new page and handler are created on every tap, so each handler writes only the
                // result of its own scan.
                var qrCodeScanPage = new QrCodeScanPage();
                qrCodeScanPage.OnScanResult += result =>
                {
                    // A null or empty result is ignored, so it cannot wipe text that is already in
                    // the entry.
                    if (string.IsNullOrEmpty(result))
                    {
                        return;
                    }

                    //set entry text
                    _customEntry.Text = result;
                };
                // Passing false pushes the modal page without the transition animation.
                await Navigation.PushModalAsync(qrCodeScanPage, false);
            };
            qrCodeImage.GestureRecognizers.Add(qrCodeTapGesture);
            Children.Add(qrCodeImage);

            // The -35 left margin, set against the QR icon's right margin of 15, pulls this icon
            // back so that it overlaps the end of the row.
            var closeSearchImage = new Image
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 24,
                Opacity = 0.8,
                Margin = new Thickness(-35, 0, 0, 0),
                Source = UiConst.LoadMobileResourceImage("CyroTix.Mobile.Resources.delete.png"),
                HeightRequest = Helper.Extensions.Device.OnPlatform(30, 30, 0),
            };
            var closeSearchTapGesture = new TapGestureRecognizer();
            closeSearchTapGesture.Tapped += (a, b) =>
            {
                // Setting the text to an empty string raises TextChanged through the forwarding
                // handler, unless the text was already empty.
                _customEntry.Text = "";
            };
            closeSearchImage.GestureRecognizers.Add(closeSearchTapGesture);
            Children.Add(closeSearchImage);
        }

        #endregion Public Constructors
    }
}
