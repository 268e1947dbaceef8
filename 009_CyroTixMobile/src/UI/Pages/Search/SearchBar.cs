/*
 * A white, 50-unit-high grid header that combines a search entry, a clear button, QR-code and
 * new-card icons and a refresh image, and passes the icons' taps out as events. Each edit of the
 * entry restarts a one-shot 700 ms timer. When the timer fires, TextChanged is raised on the main
 * thread with the current text, so listeners get one event after a pause in typing rather than one
 * per keystroke. SetTextWithoutEvent changes the text without arming that timer.
 */
using System;
using System.Threading;
using CyroTix.Mobile.Model.Environment;
using CyroTix.Mobile.UI.Controls;
using CyroTix.Mobile.UI.Controls.InputGroup;
using CyroTix.Mobile.UI.Controls.Primitive;
using CyroTix.Mobile.UI.Settings;
using CyroTix.MultiLang;
using Xamarin.Forms;

namespace CyroTix.Mobile.UI.Pages.Search
{
    public class SearchBar : Grid
    {
        /// <summary>
        /// Created stopped; SearchEntry_TextChanged arms it for a single shot, and its callback
        /// runs off the UI thread, which is why TriggerTextChange marshals to the main thread.
        /// </summary>
        private readonly Timer _refreshTimer;
        private Image QrIcon;
        public Image NewCardIcon;
        private InputGroupButton DeleteSearchButton;
        private Image RefreshResults;
        private CustomEntry SearchEntry;
        /// <summary>
        /// True only while SetTextWithoutEvent assigns the entry's text, so the entry's change
        /// handler, running during that assignment, skips arming the timer.
        /// </summary>
        private bool _preventTextChangedEvent;
        private TapGestureRecognizer QrTap;
        private TapGestureRecognizer NewCardTap;
        private TapGestureRecognizer RefreshTap;

        public SearchBar() : base()
        {
            // Infinite due time and period mean the timer does nothing until Change is called.
            _refreshTimer = new Timer(TriggerTextChange, null, Timeout.Infinite, Timeout.Infinite);
            this.ColumnSpacing = 0;
            this.HeightRequest = 50;
            this.HorizontalOptions = LayoutOptions.FillAndExpand;
            this.BackgroundColor = Color.White;
            // Columns from left to right: 0 the stretching entry, 1 zero width, 2 and 4 one-unit
            // separators, 3 the 50-wide QR icon, 5 the 50-wide new-card icon, 6 zero width.
            this.ColumnDefinitions = new ColumnDefinitionCollection();
            this.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });
            this.ColumnDefinitions.Add(new ColumnDefinition() { Width = 0 });
            this.ColumnDefinitions.Add(new ColumnDefinition() { Width = 1 });
            this.ColumnDefinitions.Add(new ColumnDefinition() { Width = 50 });
            this.ColumnDefinitions.Add(new ColumnDefinition() { Width = 1 });
            this.ColumnDefinitions.Add(new ColumnDefinition() { Width = 50 });
            this.ColumnDefinitions.Add(new ColumnDefinition() { Width = 0 });
            // Qr Code
            this.QrIcon = new Image
            {
                WidthRequest = 30,
                HeightRequest = 30,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Source = UiConst.LoadMobileResourceImage("CyroTix.Mobile.Resources.Qr.qrcode.png")
            };
            Grid.SetColumn(QrIcon, 3);
            Grid.SetRow(QrIcon, 0);
            Children.Add(QrIcon);
            // Search box
            SearchEntry = new CustomEntry
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 16,
                TextColor = Color.Black,
                Autocapitalization = true,
                Autocorrection = true,
                BorderThickness = new Thickness(0),
                Margin = new Thickness(MarginHelper.GetEntrySideMargin(), 0, 0, 0)
            };
            Grid.SetColumn(SearchEntry, 0);
            Grid.SetRow(SearchEntry, 0);
            Children.Add(SearchEntry);
            SearchEntry.TextChanged += SearchEntry_TextChanged;
            // On UWP no clear button is built, so DeleteSearchButton stays null and
            // SearchEntry_TextChanged has to check for that.
            if (RuntimeEnvironment.GetPlatformName() != "UWP")
            {
                // Shares column 0 with the entry and is aligned End, so it sits over the entry's
                // right edge; it stays hidden until the entry has text.
                DeleteSearchButton = new InputGroupButton("×", ClearSearchText, false)
                {
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 30,
                    HeightRequest = 30,
                    IsVisible = false,
                };
                Grid.SetColumn(DeleteSearchButton, 0);
                Grid.SetRow(DeleteSearchButton, 0);
                Children.Add(DeleteSearchButton);
            }
            // First separator
            var firstSeparator = new BoxView
            {
                WidthRequest = 1,
                VerticalOptions = LayoutOptions.Fill,
                BackgroundColor = UiConst.SearchHeaderBackgroundColor
            };
            Grid.SetColumn(firstSeparator, 2);
            Grid.SetRow(firstSeparator, 0);
            Children.Add(firstSeparator);
            // Second separator
            var secondSeparator = new BoxView
            {
                WidthRequest = 1,
                VerticalOptions = LayoutOptions.Fill,
                BackgroundColor = UiConst.SearchHeaderBackgroundColor
            };
            Grid.SetColumn(secondSeparator, 4);
            Grid.SetRow(secondSeparator, 0);
            this.Children.Add(secondSeparator);
            // New card
            this.NewCardIcon = new Image
            {
                WidthRequest = 30,
                HeightRequest = 30,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Source = UiConst.LoadMobileResourceImage("CyroTix.Mobile.Resources.new_card.png")
            };
            NewCardTap = new TapGestureRecognizer();
            NewCardIcon.GestureRecognizers.Add(NewCardTap);
            Grid.SetColumn(NewCardIcon, 5);
            Grid.SetRow(NewCardIcon, 0);
            this.Children.Add(NewCardIcon);
            RefreshResults = new Image
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 48,
                Source = UiConst.LoadMobileResourceImage("CyroTix.Mobile.Resources.refresh.png"),
                HeightRequest = 48
            };
            // Assigned to column 2, the same column as the first separator.
            Grid.SetColumn(RefreshResults, 2);
            Grid.SetRow(RefreshResults, 0);
            // Tap events
            QrTap = new TapGestureRecognizer();
            this.QrIcon.GestureRecognizers.Add(QrTap);
            RefreshTap = new TapGestureRecognizer();
            this.RefreshResults.GestureRecognizers.Add(RefreshTap);
        }

        /// <summary>
        /// Builds a star toggle button with active and disabled images and places it in column 1.
        /// </summary>
        private void AddFavoritesIcon(){
            var FavoriteButton = new ToggleButton
                    {
                        WidthRequest = 30,
                        HeightRequest = 30,
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.Center,
                        CheckedImage = UiConst.LoadMobileResourceImage("CyroTix.Mobile.Resources.Star-Button-Active.png"),
                        UnCheckedImage = UiConst.LoadMobileResourceImage("CyroTix.Mobile.Resources.Star-Button-Disabled.png")
                    };
            Grid.SetColumn(FavoriteButton, 1);
            Grid.SetRow(FavoriteButton, 0);
            this.Children.Add(FavoriteButton);
        }

        /// <summary>
        /// Setting this goes through the entry, so unlike SetTextWithoutEvent it arms the debounce
        /// timer and later raises TextChanged.
        /// </summary>
        public string Text
        {
            get
            {
                return this.SearchEntry.Text;
            }
            set
            {
                this.SearchEntry.Text = value;
            }
        }

        public void SetTextWithoutEvent(string text)
        {
            this._preventTextChangedEvent = true;
            this.SearchEntry.Text = text;
            this._preventTextChangedEvent = false;
        }

        /// <summary>
        /// Subscriptions are forwarded straight to the tap recognizer, so handlers are attached to
        /// it rather than stored in this class.
        /// </summary>
        public event EventHandler RefreshTapped
        {
            add
            {
                this.RefreshTap.Tapped += value;
            }
            remove
            {
                this.RefreshTap.Tapped -= value;
            }
        }

        public event EventHandler QrCodeTapped
        {
            add
            {
                this.QrTap.Tapped += value;
            }
            remove
            {
                this.QrTap.Tapped -= value;
            }
        }

        public event EventHandler AddButtonTapped
        {
            add
            {
                this.NewCardTap.Tapped += value;
            }
            remove
            {
                this.NewCardTap.Tapped -= value;
            }
        }

        /// <summary>
        /// Raised only from TriggerTextChange, never directly from the entry's own event.
        /// </summary>
        public event EventHandler<TextChangedEventArgs> TextChanged;

        /// <summary>
        /// The argument is ignored; it exists to match the timer callback signature. The raised
        /// event carries a null old value and the text as it is when the main thread runs the call,
        /// not when typing stopped.
        /// </summary>
        public void TriggerTextChange(object args)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                this.TextChanged?.Invoke(this, new TextChangedEventArgs(null, this.Text));
            });
        }

        private void SearchEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            // A change from null to empty, such as the entry's first empty value, is ignored
            // entirely: no button update and no timer.
            if (e.OldTextValue == null && e.NewTextValue == "") return;
            // Visibility is updated before the suppression check, so text set through
            // SetTextWithoutEvent still shows or hides the clear button.
            if (this.DeleteSearchButton != null) this.DeleteSearchButton.IsVisible = !string.IsNullOrEmpty(this.SearchEntry.Text);
            if (this._preventTextChangedEvent) return;
            // Change restarts the countdown each time. Keystrokes at 0, 200 and 400 ms make
            // TextChanged fire once, at about 1100 ms, 700 ms after the last one.
            _refreshTimer.Change(700, Timeout.Infinite);
        }

        public string SearchPlaceholder
        {
            set
            {
                // Write-only; the given value is passed as the format argument of the translated
                // placeholder text.
                this.SearchEntry.Placeholder = LangHelper.T("9765#\"{0}\" suchen...", new object[] { value });
            }
        }

        private void ClearSearchText(object o, EventArgs e)
        {
            // Clearing goes through the entry, so it hides the clear button and arms the timer,
            // and listeners receive an empty-text TextChanged about 700 ms later.
            this.SearchEntry.Text = "";
        }
    }
}
