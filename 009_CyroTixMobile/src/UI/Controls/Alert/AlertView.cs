using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace CyroTix.Mobile.UI.Controls.Alert
{
    /// <summary>
    /// Notification bar with a status text on the left and a tappable action text on the right
    /// (e.g. "document downloaded - open"). Show and Hide run the caller's slide animation and may
    /// be called from any thread.
    /// </summary>
    public class AlertView : ContentView
    {
        private readonly Label _statusLabel;
        private readonly Label _actionLabel;

        /// <summary>
        /// Initializes a new instance of the <see cref="AlertView"/> class.
        /// </summary>
        public AlertView()
        {
            _statusLabel = new Label
            {
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            _actionLabel = new Label
            {
                TextColor = Color.White,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            };
            var tap = new TapGestureRecognizer();
            tap.Tapped += (sender, args) => ActionClicked?.Invoke(this, args);
            _actionLabel.GestureRecognizers.Add(tap);

            Content = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { _statusLabel, _actionLabel }
            };
        }

        /// <summary>
        /// Raised when the action text is tapped.
        /// </summary>
        public event EventHandler ActionClicked;

        /// <summary>
        /// The status text.
        /// </summary>
        public string StatusText
        {
            get => _statusLabel.Text;
            set => _statusLabel.Text = value;
        }

        /// <summary>
        /// The action text.
        /// </summary>
        public string ActionText
        {
            get => _actionLabel.Text;
            set => _actionLabel.Text = value;
        }

        /// <summary>
        /// Margin of the status text.
        /// </summary>
        public Thickness StatusMargin
        {
            get => _statusLabel.Margin;
            set => _statusLabel.Margin = value;
        }

        /// <summary>
        /// Margin of the action text.
        /// </summary>
        public Thickness ActionMargin
        {
            get => _actionLabel.Margin;
            set => _actionLabel.Margin = value;
        }

        /// <summary>
        /// Makes the bar visible, then runs the show animation. A null text keeps the current one.
        /// </summary>
        public void Show(string statusText, string actionText, Func<Task> animation = null)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (statusText != null)
                    StatusText = statusText;
                if (actionText != null)
                    ActionText = actionText;

                IsVisible = true;
                if (animation != null)
                    await animation();
            });
        }

        /// <summary>
        /// Starts the hide animation, calls afterHide once it has started and hides the bar when
        /// it has ended.
        /// </summary>
        public void Hide(Func<Task> animation = null, Action afterHide = null)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                var running = animation?.Invoke();
                afterHide?.Invoke();
                if (running != null)
                    await running;

                IsVisible = false;
            });
        }
    }
}
