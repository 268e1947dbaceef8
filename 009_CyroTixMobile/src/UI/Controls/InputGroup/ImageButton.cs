/*
 * Wraps an Image in a Grid so it works as a tappable button. A tap fades the image background from
 * the press color to transparent, and only after that animation finishes does it call the supplied
 * handler. A flag drops any taps that arrive while that sequence is still running. Setting
 * IsButtonEnabled changes whether the image is enabled and dims it to 0.7 opacity while it is off.
 */
using System;
using CyroTix.Mobile.Helper.UI;
using CyroTix.Mobile.UI.Settings;
using Xamarin.Forms;

namespace CyroTix.Mobile.UI.Controls.InputGroup
{
    public class ImageButton : Grid
    {
        private bool _isButtonEnabled = true;
        /// <summary>
        /// Set from the start of the press animation until the handler returns, so a second tap in
        /// that window returns early and the handler is not called twice.
        /// </summary>
        private bool _blockTap = false;

        public bool IsButtonEnabled
        {
            private get => _isButtonEnabled;
            set
            {
                _isButtonEnabled = value;
                UpdateTouchability();
            }
        }

        public Image Image { get; }

        public ImageButton(ImageSource imageSource, EventHandler tapEventHandler, bool isReadOnlyMode = false)
        {
            Image = new Image
            {
                Source = imageSource,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill
            };
            
            CreateButtonTapArea(tapEventHandler);

            Children.Add(Image);
        }

        private void CreateButtonTapArea(EventHandler tapEventHandler)
        {
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += async (s, e) =>
            {
                if (_blockTap)
                {
                    return;
                }

                _blockTap = true;
                // Awaited, so the handler runs only after the color animation completes.
                await this.ColorTo(UiConst.ImagePressColor, Color.Transparent,
                    c => Image.BackgroundColor = c);
                tapEventHandler(s, e);
                _blockTap = false;
            };

            Image.GestureRecognizers.Add(tapGestureRecognizer);
        }

        private void UpdateTouchability()
        {
            Image.IsEnabled = IsButtonEnabled;
            if (IsButtonEnabled == false)
            {
                Image.Opacity = 0.7;
            }
            else
            {
                Image.Opacity = 1;
            }
        }
    }
}
