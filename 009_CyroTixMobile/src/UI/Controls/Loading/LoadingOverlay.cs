/*
 * Grey full-area overlay at 0.7 opacity that holds a white spinner above a status label. Show does
 * not update the overlay immediately: a background task waits 1.5 seconds, then on the main thread
 * shows the overlay with the status only if Hide has not been called in the meantime. Short
 * operations that call Hide within that delay therefore never display it. Hide clears the flag and
 * hides the overlay at once, and the delayed update and Hide take the same lock around the flag
 * and view changes.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace CyroTix.Mobile.UI.Controls.Loading
{
    public class LoadingOverlay : Grid
    {
        private readonly ActivityIndicator _indicator;
        private readonly Label _loadingStatus;
        /// <summary>
        /// Set by Show and cleared by Hide, then checked by the delayed continuation. For example,
        /// Show at 0 s followed by Hide at 1 s leaves it false at 1.5 s, so nothing is displayed.
        /// </summary>
        private bool _actionIsInProcess;
        private readonly object _lockObject = new object();


        public LoadingOverlay()
        {
            _loadingStatus = new Label()
            {
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                LineBreakMode = LineBreakMode.TailTruncation,
                Text = "Loading",
                TextColor = Color.White,
                FontSize = 15
            };

            _indicator = new ActivityIndicator
            {
                HeightRequest = 50,
                WidthRequest = 200,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                IsRunning = false,
                Color = Color.White
            };

            var stackLayout = new StackLayout
            {
                Children = {_indicator, _loadingStatus},
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(0, 200, 0, 0)
            };

            Children.Add(stackLayout);
            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.FillAndExpand;
            BackgroundColor = Color.Gray;
            Opacity = 0.7;
        }

        public void Show(string status)
        {
            _actionIsInProcess = true;
            // The 1.5 second delay runs off the UI thread, so Show returns immediately.
            Task.Run(async () => { await Task.Delay(1500); })
                .ContinueWith(t =>
                {
                    // View properties are changed on the main thread, and under the lock Hide
                    // uses, so the flag check and the display happen together.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        lock (_lockObject)
                        {
                            if (_actionIsInProcess == false)
                            {
                                return;
                            }

                            IsVisible = true;
                            _indicator.IsRunning = true;
                            _loadingStatus.Text = status;
                        }
                    });
                });
        }

        public void Hide()
        {
            // Runs synchronously in the caller's thread and cancels any display that is still
            // pending by clearing the flag before it is checked.
            lock (_lockObject)
            {
                _actionIsInProcess = false;
                IsVisible = false;
                _indicator.IsRunning = false;
                _loadingStatus.Text = string.Empty;
            }
        }
    }
}
