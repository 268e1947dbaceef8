/*
 * Abstract base page that builds one shared screen frame around whatever content view a subclass
 * supplies. BuildPage creates the header, a loading overlay, a footer button bar and a slide-in
 * menu grid, then AddContentView stacks them with the content and an alert banner in one
 * RelativeLayout whose constraints are recomputed on layout. BuildPage must run before most other
 * members, because it creates _menu, _contentGrid, Header, FooterView and _loading. The menu and
 * footer buttons are filled through MobileRules, and the menu is rebuilt each time it opens. Long
 * calls go through LoadInBackground, which shows the overlay, runs the call on the thread pool and
 * handles the result or error back on the main thread.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net;
using System.Runtime.ConstrainedExecution;
using System.Threading.Tasks;
using Unity;
using Xamarin.Forms;
using ZalroNor.Context;
using ZalroNor.Context.Impl;
using CyroTix.Framework.Logging;
using CyroTix.Mobile.Helper.UI;
using CyroTix.Mobile.Interface.Platform;
using CyroTix.Mobile.Interface.UI;
using CyroTix.Mobile.Model;
using CyroTix.Mobile.Model.Environment;
using CyroTix.Mobile.Model.ViewModel;
using CyroTix.Mobile.Scripting;
using CyroTix.Mobile.UI.Controls;
using CyroTix.Mobile.UI.Controls.Loading;
using CyroTix.Mobile.UI.Controls.Menu;
using CyroTix.Mobile.UI.Controls.Navigation;
using CyroTix.Mobile.UI.Pages.Login;
using CyroTix.Mobile.UI.Settings;
using CyroTix.MultiLang;
using CyroTix.Server.Network.Lib.Util;
using CyroTix.Toolkit.Consts;
using CyroTix.Toolkit.Util;
using CyroTix.Toolkit.Util.Performance;

namespace CyroTix.Mobile.UI.Pages
{
    public abstract class NavPage : ContentPage, IDisposable, INavigatable
    {
        /// <summary>
        /// Backing field of ContentView; assigning it does not place the view, AddContentView does
        /// that.
        /// </summary>
        private View _containerView;
        /// <summary>
        /// Last size seen by OnSizeAllocated; together with _height it starts at 0, so the first
        /// real allocation always passes the tolerance check.
        /// </summary>
        private double _width;
        private double _height;

        /// <summary>
        /// Root layout that BuildPage sets as the page Content; every child is positioned by
        /// constraints in AddContentView.
        /// </summary>
        private RelativeLayout _contentStack;

        private MainMenu _menu;
        private Grid _contentGrid;

        private LoadingOverlay _loading;
        /// <summary>
        /// Every footer item in build order, with the More item inserted at index RowButtonCount -
        /// 1; ShowMoreFooter pages through this list.
        /// </summary>
        private List<RelativeLayout> _footerMenuCache;

        private INavigatable _previousPage;

        public abstract string PageName { get; }
        private static bool IsPortrait => RuntimeEnvironment.Platform.GetOrientation() == DeviceOrientations.Portrait;

        protected NavPage() {
        }

        public NavFooterView FooterView { get; private set; }

        /// <summary>
        /// The setter only sets fill options and stores the value; a null value throws on the first
        /// assignment, the exception is logged and the previous view is kept.
        /// </summary>
        public View ContentView
        {
            get
            {
                return this._containerView;
            }
            set
            {
                try
                {
                    value.VerticalOptions = LayoutOptions.FillAndExpand;
                    value.HorizontalOptions = LayoutOptions.FillAndExpand;

                    this._containerView = value;
                }
                catch (Exception exc)
                {
                    LogWrapper.LogException(exc, "unable to change content view", LogCategories.Error);
                }
            }
        }


        public INavPageHeader Header { get; private set; }

        public List<MasterMenuItem> MenuItems
        {
            get { return _menu.Items; }
            set { _menu.Items = value; }
        }

        public void ToggleMenu()
        {
            if (!_menu.IsOpened)
                ShowMenu();
            else
                HideMenu();
        }

        protected virtual void CustomMenu()
        {
            MobileRules.CustomMenu(this);
        }

        /// <summary>
        /// Each open starts from a new empty list, so items from the previous open are dropped;
        /// AppWatch records count and duration when the using block disposes it.
        /// </summary>
        protected virtual void BuildMenu()
        {
            using (new AppWatch(AppCounter.MobileMenuBuildTime, AppCounter.MobileMenuBuildCount,"menu build took: "))
            {
                MenuItems = new List<MasterMenuItem>();
                // Registers this page under RuleArgNames.CurrentMobilePage before the rules in CustomMenu run.
                new DictionaryAppContext().Add(this, RuleArgNames.CurrentMobilePage);
                CustomMenu();
            }
        }

        /// <summary>
        /// _contentGrid is laid out at x = -parent width, so translating it by its own width over
        /// 250 ms slides the menu onto the screen.
        /// </summary>
        private void ShowMenu()
        {
            BuildMenu();
            _contentGrid.IsVisible = true;
            _contentGrid.TranslateTo(_contentGrid.Width, 0, 250);
            Header.MenuImageSource =
                UiConst.LoadMobileResourceImage("CyroTix.Mobile.Resources.menu_icon_pushed.png");
            _menu.Focus();
            _menu.IsOpened = true;
        }

        /// <summary>
        /// Moves the grid off to the left, swaps back the white icon and clears IsOpened; it runs
        /// on size change, taps on the grid, menu item taps and OnAppearing.
        /// </summary>
        private void HideMenu()
        {
            _contentGrid.TranslateTo(-1*_contentGrid.Width, 0, 250);
            
            _menu.Unfocus();
            Header.MenuImageSource = UiConst.LoadMobileResourceImage("CyroTix.Mobile.Resources.menu_icon_white.png");
            _menu.IsOpened = false;
            _contentGrid.IsVisible = false;
        }

        public View AlertView { get; private set; }

        /// <summary>
        /// Starts hidden at opacity 0 and 60 high; ShowAlert expects the message Label to be child
        /// 0 of this layout.
        /// </summary>
        private static StackLayout CreateAlertView()
        {
            var layout = new StackLayout
            {
                IsVisible = false,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                BackgroundColor = Color.Gray,
                Opacity = 0,
                HeightRequest = 60,
                Children =
                {
                    new Label
                    {
                        Text = string.Empty,
                        TextColor = Color.White,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalTextAlignment = TextAlignment.Center,
                        Margin = new Thickness(5, 0, 5, 0),
                        LineBreakMode = LineBreakMode.WordWrap,
                    }
                }
            };
            return layout;
        }

        /// <summary>
        /// The calls of ShowAlert so far; the view belongs to the last one.
        /// </summary>
        private int _alertsShown;

        /// <summary>
        /// Fire-and-forget: the banner fades in, stays for 3 seconds and fades out. Overlapping
        /// calls share one view, so the later text replaces the earlier one and stays its own
        /// time: an earlier call neither fades nor hides it.
        /// </summary>
        public async void ShowAlert(string alertMessage)
        {
            try
            {
                var alert = AlertView;
                // Each call takes a new token. Example: call A takes 1, call B arrives during A's
                // delay and takes 2; when A wakes, 1 != 2, so A returns and leaves B's banner
                // alone.
                var shown = ++_alertsShown;
                if (((StackLayout)alert).Children[0] is Label label) label.Text = alertMessage;
                alert.IsVisible = true;
                await alert.FadeTo(0.9, 250);
                await Task.Delay(UiConst.MessageDelay);
                // A fade-out cut short (true) is a later call's fade-in.
                if (shown != _alertsShown || await alert.FadeTo(0, 250)) return;
                // Reached only by the newest call after an uninterrupted fade-out, so a banner
                // that is still needed is never hidden.
                alert.IsVisible = false;
            }
            catch (Exception exc)
            {
                LogWrapper.LogException(exc, "Method: ShowAlert", LogCategories.Error);
            }
        }

        /// <summary>
        /// Order matters: Header must exist before AddContentView, whose constraints read
        /// Header.Height, and builtView is invoked once, only after the grid, footer and overlay
        /// exist.
        /// </summary>
        protected virtual void BuildPage(NavPage previousPage, Func<View> builtView, string title = null)
        {
            #region Contentgrid
            _contentStack = new RelativeLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 20, 0, 0),
            };

            Content = _contentStack;

            Header = CreateHeader();


            _contentGrid = new Grid
            {
                RowSpacing = 0,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,

                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition
                    {
                        Height = GridLength.Star,
                    }
                },

                ColumnSpacing = 0,
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition
                    {
                        // The menu fills the left 70%; the empty right 30% lets a tap land on the
                        // grid, whose TapGestureRecognizer then closes the menu.
                        Width = new GridLength(0.7, GridUnitType.Star),
                    },
                    new ColumnDefinition
                    {
                        Width = new GridLength(0.3, GridUnitType.Star),
                    },
                },
            };

            _menu = new MainMenu
            {
                SeparatorColor = UiConst.MasterMenuSeparatorColor,
                RowHeight = 40,
                IconHeight = 32,
                FontSize = 16,
                FontFamily = "Helvetica",
                Margin = new Thickness(0, 0, 0, Device.RuntimePlatform == "iOS" ? 20 : 0),
            };
            Grid.SetRow(_menu, 0);
            Grid.SetColumn(_menu, 0);
            _contentGrid.Children.Add(_menu);
            _menu.MenuItemTapped += MenuItemTapped;

            FooterView = new NavFooterView
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                BackgroundColor = UiConst.FooterBackgroundColor,
                HeightRequest = ButtonBarHelper.BarHeight,
            };

            _loading = new LoadingOverlay()
            {
                IsVisible = false,
            };

            // The grid's slide offsets depend on width, so any resize, such as a rotation, closes
            // the menu.
            this.SizeChanged += (sender, args) => HideMenu();

            if (title != null) 
                Header.Title = title;

            AddContentView(builtView());

            var tgr = new TapGestureRecognizer();
            tgr.Tapped += (sender, args) => HideMenu();
            _contentGrid.GestureRecognizers.Add(tgr);

            #endregion

            // With no previous page there is nowhere to go back to, so the back control is hidden.
            if (previousPage == null)
                Header.BackIsVisible = false;
            _previousPage = previousPage;

            //first page the "login" page is ignored
            if (previousPage is ContentPage previousContentPage)
            {
                // A page reached from the manual or QR entry screens also hides back, so the user
                // cannot return to those entry screens.
                if ((previousContentPage.Content is ManualEntryView) || (previousContentPage.Content is QrEntryView))
                    Header.BackIsVisible = false;
            }

        }
        

        /// <summary>
        /// Subclasses can supply another header; the default TitleHeader starts with an empty
        /// title.
        /// </summary>
        public virtual INavPageHeader CreateHeader()
        {
            return new TitleHeader(this) {Title = ""};
        }

        /// <summary>
        /// Returning true tells the platform the press was handled; false lets the default back
        /// behaviour run.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return BackButtonPressed();
        }

        public virtual void ExtendedRuleContext(IAppContext env) { }

        /// <summary>
        /// ContentView must implement IContentView, otherwise the cast throws; its static buttons
        /// go first and MobileRules may add to the list before the footer is rebuilt.
        /// </summary>
        protected virtual void CustomButtons()
        {
            var listToShow = new List<CustomButtonModel>();

            var defaultButtons = ((IContentView)this.ContentView).StaticButtons;
            if (defaultButtons != null)
            {
                listToShow.AddRange(defaultButtons); //StaticButtons First to offer debug button
            }
            MobileRules.CustomButtons(this, listToShow);

            UpdateFooter(listToShow);
        }

        /// <summary>
        /// Example with rowButtonCount 3 and 5 buttons: isExpandable is true, b0 and b1 go to the
        /// row, More is added as the third row item, and the cache becomes [b0, b1, More, b2, b3,
        /// b4].
        /// </summary>
        public void UpdateFooter(List<CustomButtonModel> buttonsToShow, int rowButtonCount = 3)
        {
            FooterView.RowButtonCount = rowButtonCount;
            List<RelativeLayout> menuForRow = new List<RelativeLayout>();
            _footerMenuCache = new List<RelativeLayout>();
            // Exactly rowButtonCount buttons still fit in one row, so a More button is only added
            // for counts above it.
            bool isExpandable = buttonsToShow.Count > FooterView.RowButtonCount;
            for (int index = 0; index < buttonsToShow.Count; index++)
            {
                CustomButtonModel button = buttonsToShow[index];

                // A button with an Action carries its own handler; otherwise a tap plays the press
                // animation and runs the button's ActionRule through MobileRules.
                if (button.Action != null)
                {
                    //toggle

                    //trigger
                    RelativeLayout item = ButtonBarHelper.CreateButtonFooter(
                        ButtonBarHelper.CreateButtonImageFromResource(button.Image),
                        GetButtonLabelText(isExpandable, menuForRow.Count, button),
                        button.Action);

                    // Disabled only dims the item to half opacity; the Action stays attached.
                    if (button.Disabled)
                        item.Opacity = .5;
                    else
                        item.Opacity = 1;

                    // When expandable, indexes 0 to RowButtonCount - 2 fill the row, leaving the
                    // last slot for More.
                    if (!isExpandable || index <= FooterView.RowButtonCount - 2)
                    {
                        menuForRow.Add(item);
                    }

                    _footerMenuCache.Add(item);
                }
                else
                {
                    //rule

                    RelativeLayout item = ButtonBarHelper.CreateButtonFooter(
                        ButtonBarHelper.CreateButtonImageFromCustomButtonModel(button),
                        GetButtonLabelText(isExpandable, menuForRow.Count, button),
                        async (s, a) =>
                        {
                            await AnimationHelper.AnimatePress(s);
                            // Arguments are copied to an array at tap time, so a later change to
                            // the model's list is seen.
                            MobileRules.Action(this, button.ActionRule, button.Arguments.ToArray());
                        });

                    if (!isExpandable || index <= FooterView.RowButtonCount - 2)
                    {
                        menuForRow.Add(item);
                    }

                    _footerMenuCache.Add(item);
                }

            }

            //special case
            if (buttonsToShow.Count == 0)
                this.FooterView.HeightRequest = 0;
            else
                this.FooterView.HeightRequest = ButtonBarHelper.BarHeight;

            if (isExpandable)
            {
                RelativeLayout item = ButtonBarHelper.CreateButtonFooter(
                    ButtonBarHelper.CreateButtonImageFromResource("CyroTix.Mobile.Resources.Actionbar-More-Button.png"),
                    "",
                    async (s, a) =>
                    {
                        await AnimationHelper.AnimatePress(s);
                        ShowMoreFooter(s as RelativeLayout);
                    });

                menuForRow.Add(item);

                // Inserting here makes the first RowButtonCount cache entries equal the visible
                // row, which ShowMoreFooter relies on when it collapses.
                _footerMenuCache.Insert(FooterView.RowButtonCount - 1, item);
            }

            FooterView.NavItems = menuForRow;
        }

        /// <summary>
        /// Row items get an empty label, and so does every item when nothing overflows; only items
        /// beyond the row, shown after expanding, get button.Label. With a row of 3, items counted
        /// 0 and 1 get "", later ones get their label.
        /// </summary>
        private string GetButtonLabelText(bool isExpandable, int buttonLayoutCount, CustomButtonModel button)
        {
            if (!isExpandable ||
                       buttonLayoutCount < FooterView.RowButtonCount - 1)
            {
                return "";
            }
            else
            {
                return button.Label;
            }
        }

        /// <summary>
        /// Tells expanded from collapsed by counting the children of the Grid three parents above
        /// the More item, so it depends on that nesting inside NavFooterView.
        /// </summary>
        private void ShowMoreFooter(RelativeLayout morebtn)
        {
            if (_footerMenuCache == null)
                return;
            // If any parent is missing or is not a Grid, the count is null and nothing changes.
            var buttonLayoutCount = (morebtn?.Parent?.Parent?.Parent as Grid)?.Children?.Count;
            if (buttonLayoutCount == null)
                return;
            // More children than one row means the footer is expanded, so it collapses back to the
            // first RowButtonCount cache items at single bar height.
            if (buttonLayoutCount > FooterView.RowButtonCount)
            {
                var menuPageOne = new List<RelativeLayout>();
                for (int i = 0; i < FooterView.RowButtonCount; i++)
                {
                    menuPageOne.Add(_footerMenuCache[i]);
                }

                this.FooterView.HeightRequest = ButtonBarHelper.BarHeight;
                FooterView.NavItems = (menuPageOne);
            }
            else
            {
                // Example: 6 cached items with 3 per row give ceil(6 / 3) - 1 = 1 extra row, so
                // the height is BarHeight + BarHeight * ratio * 1.
                var footerRowCount =
                    Math.Ceiling((double) _footerMenuCache.Count / FooterView.RowButtonCount) - 1;
                var expandedFooterRowheight = ButtonBarHelper.BarHeight * NavFooterView.CollapsedToNomalButtonHeightRatio;
                this.FooterView.HeightRequest = ButtonBarHelper.BarHeight + expandedFooterRowheight * footerRowCount;
                FooterView.NavItems = _footerMenuCache;
            }
        }

        //used by all classful page 
        public void LoadInBackground(Action serverCall, string callHint = null, Action after = null)
        {
            // Wraps the action in a Func that returns true, so the generic overload handles the
            // overlay and errors; the result is discarded before after runs.
            LoadInBackground(() =>
            {
                serverCall?.Invoke();
                return true;
            }, callHint, (ret) =>
            {
                after?.Invoke();
            });
        }

        /// <summary>
        /// Runs the call on the calling thread, so the overlay may not be drawn while the call
        /// blocks. Hide is reached even if call throws.
        /// </summary>
        public void LoadInForeground<T>(Func<T> call, string message)
        {
            _loading.Show(message);
            try
            {
                call();
            }
            finally
            {
                _loading.Hide();
            }
        }

        //async used by enhancedpage call
        public void LoadInBackground<T>(Func<T> serverCall, string callHint, Action<T> after = null)
        {
            // The overlay is shown on the calling thread before the call starts; the continuation
            // runs on the captured context and then posts its work to the main thread.
            _loading.Show(callHint);
            Task.Run(() =>
            {
                return serverCall();
            }).ContinueWith(t =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    _loading.Hide();
                    // t.Exception is an AggregateException, so the switch tests its InnerException
                    // to pick the message.
                    var exc = t.Exception;
                    if (exc != null)
                    {
                        switch (exc.InnerException)
                        {
                            // An expired session shows the alert and then returns to the login
                            // screen.
                            case SessionNotFoundException _:
                                await DisplayAlert(UiResource.DisplayMessage.AlertInfoTitle,
                                    LangHelper.T("9929#Ungültige Sitzung. Bitte, anmelden Sie erneut"), UiResource.DisplayMessage.AlertOkText);
                                NavigationHelper.ShowLogin(this, null, true);
                                break;
                            case WebException _:
                                await DisplayAlert(UiResource.DisplayMessage.AlertInfoTitle,
                                    LangHelper.T("9931#Keine Verbindung zum Server möglich"), UiResource.DisplayMessage.AlertOkText);
                                break;
                            // Any other error shows its own message under the error title.
                            default:
                                await DisplayAlert(UiResource.DisplayMessage.AlertErrorTitle,
                                    exc.InnerException.Message, UiResource.DisplayMessage.AlertOkText);
                                break;
                        }
                    }
                    else
                    {
                        // after runs only on success, with the call's result; after a failure it
                        // is never invoked.
                        after?.Invoke(t.Result);
                    }
                });
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Children are drawn in the order added: content, alert, header, footer, menu grid, then
        /// the loading overlay on top. The constraint lambdas are read again on each layout, so
        /// later footer height changes move the content and alert.
        /// </summary>
        private void AddContentView(View view)
        {
            ContentView = view;

            // Example: Height 800, padding top 20 and bottom 0, header 50, footer 60 give a
            // content area at y = 50 with height 800 - 20 - 0 - 50 - 60 = 670.
            _contentStack.Children.Add(
                ContentView,
                Constraint.Constant(0),
                Constraint.RelativeToParent(parent => Header.Height),
                Constraint.RelativeToParent(parent => parent.Width),
                Constraint.RelativeToParent(parent => Height - Padding.Top - Padding.Bottom - Header.Height - FooterView.HeightRequest));

            AlertView = CreateAlertView();
            // The banner sits just above the footer: its y is FooterView.Y minus its own 60-unit
            // height.
            _contentStack.Children.Add(
                AlertView,
                Constraint.Constant(0),
                Constraint.RelativeToParent(parent => FooterView.Y - AlertView.HeightRequest),
                Constraint.RelativeToParent(parent => parent.Width),
                Constraint.RelativeToParent(parent => AlertView.HeightRequest));

            _contentStack.Children.Add(
                Header.HeaderControl,
                Constraint.Constant(0),
                Constraint.Constant(0),
                Constraint.RelativeToParent(parent => parent.Width),
                Constraint.RelativeToParent(parent => Header.Height));

            // Runs before the footer is added, so HeightRequest and NavItems are already set when
            // its constraints are first read.
            CustomButtons();
            _contentStack.Children.Add(
                FooterView,
                Constraint.Constant(0),
                Constraint.RelativeToParent(parent => Height - Padding.Top - Padding.Bottom - FooterView.HeightRequest),
                Constraint.RelativeToParent(parent => parent.Width),
                Constraint.RelativeToParent(parent => FooterView.NavItems != null && FooterView.NavItems.Count > 0 ? FooterView.HeightRequest : 0));

            // Starts one full width to the left, off screen, 50 units down, for ShowMenu to slide
            // in.
            _contentStack.Children.Add(
                _contentGrid,
                Constraint.RelativeToParent(parent => -1 * parent.Width),
                Constraint.Constant(50),
                Constraint.RelativeToParent(parent => parent.Width),
                Constraint.RelativeToParent(parent => Height - 50 - Padding.Top - Padding.Bottom));
            _contentStack.Children.Add(_loading, Constraint.Constant(0), Constraint.RelativeToParent(parent => 0), Constraint.RelativeToParent(parent => parent.Width), Constraint.RelativeToParent(parent => Height));
            //add after ContentView to avoid underlap
        }


        /// <summary>
        /// Items that are not MasterMenuItem are ignored; the menu closes before OnTapped so it is
        /// already shut if the item navigates away.
        /// </summary>
        private void MenuItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (!(e.Item is MasterMenuItem item)) return;

            HideMenu();
            item.OnTapped();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Patch for Xamarin.Forms bug in 2.3.1,
            // which ignores Padding on ContentPages for the bottom of the page.
            const double tolerance = 1.0;

            // Changes of up to 1 unit in both dimensions count as the same size, so repeated
            // allocations do not reset Padding.
            if (Math.Abs(width - _width) <= tolerance &&
                Math.Abs(height - _height) <= tolerance)
            {
                return;
            }

            _width = width;
            _height = height;

            // Always recalculate Padding instead of bothering to check
            // if the orientation has changed (OnOrientationChanged might
            // not always be called).
            Padding = RuntimeEnvironment.Platform.GetDevicePadding();
        }

        /// <summary>
        /// Set from BuildPage's previousPage; BackButtonPressed uses it to decide whether back is
        /// handled here.
        /// </summary>
        public INavigatable Previous
        {
            get => _previousPage;
            set => _previousPage = value;
        }

        /// <summary>
        /// The default navigates at once; an override can wait, ask first or skip calling navigate.
        /// </summary>
        public virtual void BeforeShowNext(INavigatable toShow, Action navigate, object argument)
        {
            navigate();
        }

        public Page Page => this;

        /// <summary>
        /// Hides the base property: for a page inside a carousel it returns the carousel's
        /// Navigation, and the cast assumes such a page implements ICarouselable.
        /// </summary>
        public new INavigation Navigation
        {
            get
            {
                var isElementInCarosel = NavigationHelper.IsPageWithinCarousel(this, out var index);
                if (!isElementInCarosel) 
                    return base.Navigation;
                var carousel = ((ICarouselable)this).Carousel;
                return carousel.Navigation;
            }
        }

        /// <summary>
        /// Runs the header's back handler with null sender and args when a previous page exists; on
        /// a first page it returns false so the platform handles back.
        /// </summary>
        public bool BackButtonPressed()
        {
            if (Previous != null)
            {
                Header.OnBackTapped(null, null);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Only the content view is disposed, and only if it implements IDisposable.
        /// </summary>
        public virtual void Dispose()
        {
            (ContentView as IDisposable)?.Dispose();
        }

        /// <summary>
        /// Closes a menu left open while another page was shown.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (_menu.IsOpened)
                this.HideMenu();
        }

        /// <summary>
        /// Closes the menu.
        /// </summary>
        private void HeaderOnMenuButtonClicked(object sender, EventArgs args)
        {
            this.HideMenu();
        }

        /// <summary>
        /// Closes the menu when the header's search loses focus.
        /// </summary>
        private void HeaderOnSearchFocusLost(object sender, EventArgs args)
        {
            this.HideMenu();
        }
    }
}
