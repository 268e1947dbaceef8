/*
 * Builds a fixed-height navigation header as a one-row grid: a menu button, a centred title, a
 * back button and a home button, each button in its own 50-unit column with the title taking the
 * rest. The private constructor lays out the controls and the public one records the page the
 * buttons act on. Menu taps toggle that page's menu; back and home taps navigate through
 * NavigationHelper, optionally routed first through a caller-supplied hook that can hold back or
 * delay the navigation, and report any failure with a log entry and an alert.
 */
using CyroTix.Mobile.Helper.UI;
using CyroTix.Mobile.UI.Controls.InputGroup;
using CyroTix.Mobile.UI.Pages;
using CyroTix.Mobile.UI.Settings;
using System;
using Xamarin.Forms;
using ImageButton = CyroTix.Mobile.UI.Controls.InputGroup.ImageButton;

namespace CyroTix.Mobile.UI.Controls.Navigation
{
    public class TitleHeader : Grid, INavPageHeader
    {
        /// <summary>
        /// Used both as the header height and as the width of each button column.
        /// </summary>
        public const int HeaderRowHeight = 50;

        public static readonly Color HeaderBackground = Color.FromHex("#005092");

        /// <summary>
        /// Loaded once and shared by all headers, while the menu and back images are loaded per
        /// instance.
        /// </summary>
        private static readonly ImageSource HomeButtonActiveImage = UiConst.LoadMobileResourceImage("CyroTix.Mobile.Resources.home.png");

        private ImageButton BackIcon;
        private ImageButton HomeIcon;
        public ImageButton MenuIcon;
        private Label NavTitleLabel;

        private TitleHeader()
        {
            HeightRequest = HeaderRowHeight;
            VerticalOptions = LayoutOptions.FillAndExpand;
            HorizontalOptions = LayoutOptions.FillAndExpand;
            BackgroundColor = HeaderBackground;

            ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition { Width = HeaderRowHeight },
                new ColumnDefinition { Width = GridLength.Star },
                new ColumnDefinition { Width = HeaderRowHeight },
                new ColumnDefinition { Width = HeaderRowHeight },
            };

            // A single star row; subclasses append rows below it, which changes the height
            // reported through INavPageHeader.
            RowDefinitions = new RowDefinitionCollection()
            {
                new RowDefinition()
                {
                    Height = GridLength.Star,
                },
            };

            #region menu icon

            MenuIcon = new ImageButton(UiConst.LoadMobileResourceImage("CyroTix.Mobile.Resources.menu_icon_white.png"),
                                        OnMenuTapped)
            {
                WidthRequest = 30,
                HeightRequest = 30,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
            };

            SetColumn(MenuIcon, 0);
            SetRow(MenuIcon, 0);
            Children.Add(MenuIcon);

            #endregion menu icon

            #region title

            NavTitleLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = 16,
                TextColor = Color.White,
                LineBreakMode = LineBreakMode.WordWrap,
                Margin = new Thickness(0, 0, 0, 0),
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
            };

            // Overrides the word wrapping set just above, so the title stays on one line and is
            // cut at the end.
            NavTitleLabel.LineBreakMode = LineBreakMode.TailTruncation;

            SetColumn(NavTitleLabel, 1);
            SetRow(NavTitleLabel, 0);
            Children.Add(NavTitleLabel);

            #endregion title

            #region back icon

            BackIcon = new ImageButton(UiConst.LoadMobileResourceImage("CyroTix.Mobile.Resources.back.png"),
                                        OnBackTapped)
            {
                WidthRequest = 30,
                HeightRequest = 30,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
            };

            SetColumn(BackIcon, 2);
            SetRow(BackIcon, 0);
            Children.Add(BackIcon);

            #endregion back icon

            #region home icon

            HomeIcon = new ImageButton(HomeButtonActiveImage,
                                        OnHomeTapped)
            {
                WidthRequest = 30,
                HeightRequest = 30,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
            };

            SetColumn(HomeIcon, 3);
            SetRow(HomeIcon, 0);
            Children.Add(HomeIcon);

            #endregion home icon
        }

        /// <summary>
        /// Every instance comes through here, since the layout constructor is private; this is the
        /// only place ContainerPage is set.
        /// </summary>
        public TitleHeader(NavPage page)
            : this()
        {
            ContainerPage = page;
        }

        public NavPage ContainerPage { get; }

        public bool BackIsVisible
        {
            get => BackIcon.IsVisible;
            set => BackIcon.IsVisible = value;
        }

        public bool HomeIsVisible
        {
            get => HomeIcon.IsVisible;
            set => HomeIcon.IsVisible = value;
        }

        public bool IsHomeActive
        {
            // Enables or disables the home button without hiding it; there is no getter.
            set => HomeIcon.IsButtonEnabled = value;
        }

        /// <summary>
        /// One header row height per grid row, so 50 here and 100 once a subclass adds a row.
        /// </summary>
        double INavPageHeader.Height => HeaderRowHeight * RowDefinitions.Count;

        /// <summary>
        /// When set, receives the home navigation as an action and decides whether and when to run
        /// it; null means navigate immediately.
        /// </summary>
        public Action<Action> CancelHomeNavigation { get; set; }

        /// <summary>
        /// Same contract as CancelHomeNavigation, for the back button.
        /// </summary>
        public Action<Action> CancelBackNavigation { get; set; }

        /// <summary>
        /// The header grid itself is the view placed on the page.
        /// </summary>
        public View HeaderControl => this;

        public bool MenuIsVisible
        {
            get => MenuIcon.IsVisible;
            set => MenuIcon.IsVisible = value;
        }

        public ImageSource MenuImageSource
        {
            get => MenuIcon.Image.Source;
            set => MenuIcon.Image.Source = value;
        }

        public string Title
        {
            get => NavTitleLabel.Text;
            set => NavTitleLabel.Text = value;
        }

        private void OnMenuTapped(object sender, EventArgs args)
        {
            ContainerPage.ToggleMenu();
        }

        public void OnBackTapped(object sender, EventArgs args)
        {
            try
            {
                // Only exceptions thrown while this method runs are caught; if the hook runs the
                // navigation later, failures then are not handled here.
                if (CancelBackNavigation != null)
                {
                    CancelBackNavigation(new Action(() =>
                    {
                        NavigationHelper.Back(ContainerPage);
                    }));
                }
                else
                {
                    NavigationHelper.Back(ContainerPage);
                }
            }
            catch (Exception ex)
            {
                Framework.Logging.LogWrapper.LogException(ex, "unable to navigate back, Property: OnBackTapped");
                // The alert needs a page to show on, so with no container page the failure is only
                // logged.
                if (ContainerPage != null)
                {
                    AlertHelper.DisplayAlert(ContainerPage, UiResource.DisplayMessage.AlertWarningTitle,
                        UiResource.DisplayMessage.NavigatingBackFailed, noText: UiResource.DisplayMessage.AlertCancelText);
                }
            }
        }

        private void OnHomeTapped(object sender, EventArgs args)
        {
            try
            {
                // Mirrors OnBackTapped, with the home navigation and its own failure message.
                if (CancelHomeNavigation != null)
                {
                    CancelHomeNavigation(new Action(() =>
                    {
                        NavigationHelper.ShowHome(ContainerPage);
                    }));
                }
                else
                {
                    NavigationHelper.ShowHome(ContainerPage);
                }
            }
            catch (Exception ex)
            {
                Framework.Logging.LogWrapper.LogException(ex, "unable to navigate home, Property: OnHomeTapped");
                if (ContainerPage != null)
                {
                    AlertHelper.DisplayAlert(ContainerPage, UiResource.DisplayMessage.AlertWarningTitle,
                        UiResource.DisplayMessage.NavigatingHomeFailed, noText: UiResource.DisplayMessage.AlertCancelText);
                }
            }
        }
    }
}
