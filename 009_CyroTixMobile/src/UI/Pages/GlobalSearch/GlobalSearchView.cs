/*
 * Provides a global search screen. Three toggle buttons choose which record kinds the view model
 * searches, a search bar supplies a text filter, and a DataList shows the view model's result.
 * Each keystroke restarts a one-shot timer, so a search runs 700 ms after the last keystroke. The
 * timer callback returns to the main thread and calls Refresh, which loads in the background and
 * then refills the list. Tapping a row opens a card page for that record, and a Delete message
 * from any CardModelAdapter refreshes the results until Dispose unsubscribes.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Xamarin.Forms;
using CyroTix.Framework.Logging;
using CyroTix.Mobile.Helper;
using CyroTix.Mobile.Helper.UI;
using CyroTix.Mobile.Interface.UI;
using CyroTix.Mobile.Model;
using CyroTix.Mobile.Model.ViewModel;
using CyroTix.Mobile.UI.Controls;
using CyroTix.Mobile.UI.Controls.DataList;
using CyroTix.Mobile.UI.Controls.Search;
using CyroTix.Mobile.UI.Pages.Card;
using CyroTix.Mobile.UI.Pages.Card.Model;
using CyroTix.Mobile.UI.Settings;
using static CyroTix.Mobile.UI.Settings.UiResource;
using CyroTix.MultiLang;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;

namespace CyroTix.Mobile.UI.Pages.GlobalSearch
{
    public class GlobalSearchView : ContentView, IContentView, IDisposable
    {
        private readonly DataList _dataList;
        /// <summary>
        /// One-shot timer that is created stopped, with Infinite due time and period, and is armed
        /// only by SearchBarOnTextChanged.
        /// </summary>
        private readonly Timer _refreshTimer;

        /// <summary>
        /// Latest search-bar text, copied into the view model when a background refresh starts.
        /// </summary>
        private string _textFilter;

        public GlobalSearchPageViewModel ViewModel { get; }

        public NavPage ContainerPage { get; set; }

        public List<CustomButtonModel> StaticButtons { get { return null; } }

        /// <summary>
        /// Segment buttons that toggle the searched record kinds; they are kept as fields so the
        /// click handlers can restyle them.
        /// </summary>
        private readonly Button _objectButton = new Button { Text = LangHelper.T("13#Objekte") };
        private readonly Button _catalogButton = new Button { Text = LangHelper.T("14#Kataloge") };
        private readonly Button _transButton = new Button { Text = LangHelper.T("910#Bewegungen") };

        public GlobalSearchView(GlobalSearchPage page)
        {
            ContainerPage = page;
            _refreshTimer = new Timer(Refresh, null, Timeout.Infinite, Timeout.Infinite);
            ViewModel = new GlobalSearchPageViewModel();
            BindingContext = ViewModel;
            BackgroundColor = UiConst.GroupGapColor;

            var content = new StackLayout { Margin = new Thickness(0) };

            var segmentStackLayout = new StackLayout { Orientation = StackOrientation.Horizontal, VerticalOptions = LayoutOptions.Start, HorizontalOptions = LayoutOptions.FillAndExpand };
            CreateSegmentButtons(segmentStackLayout);
            content.Children.Add(segmentStackLayout);

            var searchBar = new CustomSearch()
            {
                Placeholder = LangHelper.T("826#Suchbegriffe:"),
            };

            searchBar.TextChanged += SearchBarOnTextChanged;
            content.Children.Add(searchBar);
            // Only the top padding changes, to 4; the other sides keep their current values.
            content.Padding = new Thickness(content.Padding.Left, 4, content.Padding.Right, content.Padding.Bottom);

            _dataList = new DataList();
            content.Children.Add(_dataList);
            _dataList.ShowRecordTapped += ShowRecordTapped;

            Content = content;

            // A Delete message from any CardModelAdapter reruns the current search and shows a
            // confirmation; Dispose removes this subscription.
            MessagingCenter.Subscribe<CardModelAdapter>(this, "Delete", (deletedModelAdapter) =>
            {
                Refresh();
                ContainerPage.ShowAlert(LangHelper.T("3423#Datensatz wurde gelöscht"));
            });
        }

        private void CreateSegmentButtons(StackLayout topStackLayout)
        {
            topStackLayout.Children.Add(CreateSegmentButton(_objectButton));
            topStackLayout.Children.Add(CreateSegmentButton(_catalogButton));
            topStackLayout.Children.Add(CreateSegmentButton(_transButton));

            // Each click flips one search flag, restyles its button to match and reruns the search
            // at once, without the typing delay.
            _objectButton.Clicked += (obj, args) =>
            {
                ViewModel.SearchForObjects = !ViewModel.SearchForObjects;
                SetActive(_objectButton, ViewModel.SearchForObjects);
                Refresh();
            };

            _catalogButton.Clicked += (obj, args) =>
            {
                ViewModel.SearchForCatalogues = !ViewModel.SearchForCatalogues;
                SetActive(_catalogButton, ViewModel.SearchForCatalogues);
                Refresh();
            };

            _transButton.Clicked += (obj, args) =>
            {
                ViewModel.SearchForTranses = !ViewModel.SearchForTranses;
                SetActive(_transButton, ViewModel.SearchForTranses);
                Refresh();
            };

            // All three buttons start in the active style.
            SetActive(_objectButton, true);
            SetActive(_catalogButton, true);
            SetActive(_transButton, true);
        }

        /// <summary>
        /// Applies the shared inactive look and returns the same instance, so the caller can add it
        /// to the layout in one call.
        /// </summary>
        private static Button CreateSegmentButton(Button button)
        {
            button.BackgroundColor = Color.White;
            button.BorderWidth = 2;
            button.BorderColor = Color.White;
            button.CornerRadius = 5;
            button.TextColor = Color.FromHex("3A9CCE");
            button.HorizontalOptions = LayoutOptions.FillAndExpand;
            return button;
        }

        /// <summary>
        /// An active button gets the colored background with white text, and an inactive one swaps
        /// the two colors.
        /// </summary>
        private void SetActive(Button button, bool value)
        {
            button.BackgroundColor = value ? Color.FromHex("3A9CCE") : Color.White;
            button.TextColor = value ? Color.White : Color.FromHex("3A9CCE");
        }

        private void SearchBarOnTextChanged(object sender, TextChangedEventArgs textChangedEventArgs)
        {
            try
            {
                // Each keystroke pushes the due time back to 700 ms. Typing "abc" quickly
                // therefore produces one refresh, 700 ms after the last letter.
                _refreshTimer.Change(700, Timeout.Infinite);
                _textFilter = textChangedEventArgs.NewTextValue;
            }
            catch (Exception ex)
            {
                LogWrapper.LogException(ex, "Method: SearchBarOnTextChanged");
            }
        }

        private void ShowRecordTapped(object sender, EventArgs eventArgs)
        {
            // The sender is treated as a DataListCell, and its RowIndex indexes the view model's
            // parallel result arrays.
            var dataListCell = (DataListCell)sender;

            ShowCardDetails(dataListCell.RowIndex);
        }

        private void ShowCardDetails(int rowIndex)
        {
            try
            {
                // A table number that does not parse leaves tblNo at 0, and the tap is then
                // ignored.
                int.TryParse(ViewModel.TblNumbers[rowIndex].ToString(), out var tblNo);
                if (tblNo == 0) return;
                var uniqueId = ViewModel.UniueIds[rowIndex]?.ToString();
                var id = ViewModel.Ids[rowIndex].ToString();
                // If the unique id is null or not a Guid, guid stays Guid.Empty and is still
                // passed to the loader.
                Guid.TryParse(uniqueId, out var guid);

                var record = new CardSearchResultCell(guid, id, tblNo).TblNo;
                var modelResult = ObjCatModel.LoadWithUniqueIdAndCreateStack(record, guid);
                // A TransModel result opens a CardTransPage built from its record as a
                // StateTableReader; any other result is cast to ObjCatModel and opens a
                // CardObjCatPage.
                if (modelResult is TransModel)
                {
                    var transModel = new TransModel(
                        (StateTableReader)(modelResult as TransModel).Record,
                        0);
                    var page = new CardTransPage(ContainerPage, transModel);
                    NavigationHelper.ShowPage(ContainerPage, page);
                }
                else
                {
                    var page = new CardObjCatPage(ContainerPage, (ObjCatModel)modelResult);
                    NavigationHelper.ShowPage(ContainerPage, page);
                }
            }
            catch (Exception ex)
            {
                // Any failure here, such as a row index outside the arrays or a failed load, is
                // logged and reported to the user instead of being thrown.
                LogWrapper.LogException(ex, "Method: ShowCardDetails");   
                AlertHelper.DisplayAlert(ContainerPage, 
                    DisplayMessage.AlertWarningTitle, 
                    DisplayMessage.GlobalSearchShowCardDetailFailed,
                    null,
                    DisplayMessage.AlertCancelText);
            }
        }

        /// <summary>
        /// Timer callback that runs off the UI thread; it moves to the main thread and waits 25 ms
        /// before refreshing.
        /// </summary>
        private void Refresh(object arg)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await System.Threading.Tasks.Task.Delay(25);
                Refresh();
            });
        }

        private void Refresh()
        {
            try
            {
                // The first delegate runs in the background and updates the view model, and the
                // last refills the list from ViewModel.Result. Both trailing arguments are the
                // surrogate column count minus three, so 10 columns give 7, and with no surrogates
                // both are null.
                ContainerPage.LoadInBackground(
                    () =>
                    {
                        ViewModel.SearchString = _textFilter;
                        ViewModel.Refresh();
                    },
                    LangHelper.T("6622#Daten werden geladen..."),
                    () => _dataList.Refresh(
                        ViewModel.Result, 
                        null, 
                        ViewModel.Result.DataColumnSurrogates?.Length - 3,
                        ViewModel.Result.DataColumnSurrogates?.Length - 3));
            }
            catch (Exception ex)
            {
                // Exceptions that reach this point are logged and shown with the display message
                // derived from the exception.
                LogWrapper.LogException(ex, "Method: Refresh");

                AlertHelper.DisplayAlert(ContainerPage,
                    DisplayMessage.AlertWarningTitle,
                    ExceptionHelper.GetDisplayMessage(ex), 
                    null,
                    DisplayMessage.AlertCancelText);
            }
        }

        /// <summary>
        /// Removes the Delete subscription so MessagingCenter stops calling into this view.
        /// </summary>
        public void Dispose()
        {
            MessagingCenter.Unsubscribe<CardModelAdapter>(this, "Delete");
        }
    }
}
