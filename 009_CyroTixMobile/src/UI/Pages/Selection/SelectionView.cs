/*
 * Shows the records of one selection in a searchable list that loads more rows as you scroll, and
 * opens card details for a tapped row. Each change to the search text restarts a one-shot 700 ms
 * timer. When the timer fires, Refresh moves to the main thread, copies the filter into the view
 * model and reloads through ContainerPage.LoadInBackground. That call takes one delegate that
 * loads data and one that pushes the result into the list. Reaching the bottom of the list fetches
 * and appends the next page. Tapping a row finds the row's record through the view model columns
 * and opens a carousel.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CyroTix.Framework.Logging;
using CyroTix.Mobile.Interface.UI;
using CyroTix.Mobile.Helper.UI;
using CyroTix.Mobile.UI.Controls.DataList;
using CyroTix.Mobile.UI.Pages.Card;
using CyroTix.Mobile.UI.Pages.Card.Carousel.SelectionBasedCarousel;
using CyroTix.Mobile.UI.Pages.Card.Model;
using CyroTix.Mobile.UI.Pages.Search;
using CyroTix.Mobile.UI.Settings;
using CyroTix.MultiLang;
using CyroTix.Selection.Common.Output;
using CyroTix.Selection.Common.Server;
using CyroTix.Server.Network.Lib;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Toolkit.Serialization;
using CyroTix.Mobile.Scripting;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Mobile.Helper.Permission;
using CyroTix.Mobile.Model;
using CyroTix.Mobile.Model.ViewModel;
using Xamarin.Forms;
using SearchBar = CyroTix.Mobile.UI.Pages.Search.SearchBar;

namespace CyroTix.Mobile.UI.Pages.Selection
{
    public class SelectionView : ContentView, IContentView
    {
        private readonly DataList _dataList;
        /// <summary>
        /// This is a one-shot debounce timer. It is created with no due time, so it fires only
        /// after SearchBarOnTextChanged arms it. Its callback runs on a thread-pool thread, which
        /// is why Refresh(object) hands off to the main thread.
        /// </summary>
        private readonly Timer _refreshTimer;
        /// <summary>
        /// Holds the latest search text. It is written on every text change and read only when the
        /// debounced refresh runs, so only the value at that moment is used.
        /// </summary>
        private string _textFilter;
        private readonly SearchBar _searchBar;
        public SelectionViewModel ViewModel { get; }

        public SelectionView(SelectionPage page, Guid selectionId)
        {
            _dataList = new DataList();
            _dataList.ShowRecordTapped += ShowRecordTapped;
            _refreshTimer = new Timer(Refresh);

            // Each time the list reports that it reached the bottom, the next page is fetched and
            // appended.
            _dataList.ScrollBottomReached += this.LoadMoreData;

            ViewModel = new SelectionViewModel(selectionId);
            BindingContext = ViewModel;
            ContainerPage = page;

            BackgroundColor = UiConst.GroupGapColor;
            
            _searchBar = new SearchBar
            {
                SearchPlaceholder = LangHelper.T("826#Suchbegriffe:")
            };
            _searchBar.TextChanged += this.SearchBarOnTextChanged;
            _searchBar.QrCodeTapped += async (sender, args) => await QrcodeOnTapped(sender);

            // When the main table is 999999, no add handler is attached and the new-card icon is
            // disabled. Any other table number gets a handler that animates the press and then
            // preloads and opens card details for that table.
            var info = CallableFactory.Call<ISelectionApi>().GetSelectionInfo(selectionId);
            var tableNo = info.GetMainTable();
            if (tableNo != 999999)
            {
                _searchBar.AddButtonTapped += async (s, e) =>
                {
                    await AnimationHelper.AnimatePress(s);
                    NavigationHelper.PreloadAndToCardDetails(ContainerPage, tableNo, null);
                };
            }
            else
            {
                _searchBar.NewCardIcon.IsEnabled = false;
            }

            // The grid has two rows: the search bar sizes to its content and the list takes the
            // remaining height. The list is moved to row 1 below; the search bar stays in the
            // default row 0.
            var grid = new Grid()
                       {
                           Margin     = new Thickness(0, 0, 0, 8),
                           RowSpacing = 8,
                           RowDefinitions =
                           {
                               new RowDefinition
                               {
                                   Height = GridLength.Auto
                               },
                               new RowDefinition
                               {
                                   Height = GridLength.Star
                               }
                           }
                       };

            grid.Children.Add(_searchBar);
            grid.Children.Add(_dataList);

            Grid.SetRow(_dataList, 1);
            Content = grid;

            // This runs only after Content is set, so the hook gets the view with its search bar
            // and list in place.
            MobileRules.SelectionOpened(this);
            // Each time the page appears again, for example after a pushed page is closed, the
            // current result is added to the list. Nothing happens until a load has produced a
            // Result.
            ContainerPage.Appearing += (o, e) =>
            {
                if (ViewModel.Result != null)
                {
                    _dataList.AddItems(ViewModel.Result.DataTableSurrogate, ViewModel.Result.FieldMapperIsHeaderInMobile());
                }
            };
            // The first load runs with no filter, because _textFilter is still null; the timer is
            // not involved here.
            Refresh();
        }

        
        /// <summary>
        /// The background step uses FindUniqueOfRecord to get the row's transaction table number
        /// and reads the unique id and id from the view model columns by row index. It then loads
        /// the card stack. The completion step opens a SelectionbasedCardTransCarousel when the
        /// stack is a TransModel, and otherwise a SelectionBasedCardObjCatCarousel.
        /// </summary>
        void ShowCardDetails(int rowIndex)
        {
            try
            {
               
                // This variable is shared between the two delegates: the loading step sets it and
                // the navigation step reads it.
                CardModelAdapter cardStack = null;
                ContainerPage.LoadInBackground(
                    () =>
                    {
                        ViewModel.Result.FindUniqueOfRecord(
                            FindUniqueOfRecordDefTypes.Lowest, rowIndex,
                            out string _,
                            out int tblNoTrans, out int _,false);

                        var uniqueIdValue = ViewModel.UniqueIdColumn[rowIndex];
                        // Guid.TryParse leaves uniqueId as Guid.Empty when the value is null or
                        // not Guid text.
                        if (!(uniqueIdValue is Guid uniqueId))
                        {
                            Guid.TryParse(uniqueIdValue?.ToString(), out uniqueId);
                        }

                        string idValue = ViewModel.IdColumn[rowIndex].ToString();
                        var cell = new CardSearchResultCell(uniqueId, idValue, tblNoTrans);

                        cardStack = ObjCatModel.LoadWithUniqueIdAndCreateStack(cell.TblNo, cell.UniqueId, null);
                    },
                    LangHelper.T("6622#Daten werden geladen..."),
                    () =>
                    {
                        if (cardStack is TransModel tStack)
                        {
                            // Wraps the loaded record with the tapped row index. The same index
                            // and the view model are also passed to the carousel.
                            var record = new TransModel(tStack.Record, rowIndex);
                                                    
                            NavigationHelper.ShowPage(ContainerPage, new SelectionbasedCardTransCarousel(ContainerPage, record, ViewModel, rowIndex,false,false));
                        }
                        else
                        {
                            NavigationHelper.ShowPage(ContainerPage, new SelectionBasedCardObjCatCarousel(ContainerPage, (ObjCatModel) cardStack, ViewModel, rowIndex,false, false));
                        }
                    });
            }
            catch (Exception exception)
            {
                LogWrapper.LogException(exception, "Method: ShowCardDetails", LogCategories.None);
                return;
            }
        }

        /// <summary>
        /// Animates the QR icon and checks camera permission, returning silently if it is denied.
        /// It then opens the scanner as a modal page without animation. A non-empty scan result is
        /// written into the search bar text; a null or empty result is ignored.
        /// </summary>
        private async Task QrcodeOnTapped(object qrImage)
        {
            try
            {
                await AnimationHelper.AnimatePress(qrImage);

                var hasPermission = await PermissionManager.CheckPermission(PermissionType.Camera);
                if (!hasPermission)
                {
                    return;
                }

                var qrCodeScanPage = new QrCodeScanPage();
                qrCodeScanPage.OnScanResult += (string result) =>
                {
                    var resString = result;
                    if (String.IsNullOrEmpty(resString))
                        return;

                    _searchBar.Text = resString;
                };
                await this.Navigation.PushModalAsync(qrCodeScanPage, false);
            }
            catch (Exception exception)
            {
                LogWrapper.LogException(exception, "Method: QrcodeOnTapped", LogCategories.None);
                // The alert needs a host page, so it is skipped when ContainerPage is unset.
                if (ContainerPage != null)
                {
                    AlertHelper.DisplayAlert(ContainerPage, UiResource.DisplayMessage.AlertWarningTitle, UiResource.DisplayMessage.CardSearchQrCodeSearchFailed, null, UiResource.DisplayMessage.AlertCancelText, null, null);
                }
            }
        }

        public NavPage ContainerPage { get; set; }
        public List<CustomButtonModel> StaticButtons { get; }

        /// <summary>
        /// Each keystroke resets the due time to 700 ms with no repeat, so a refresh happens only
        /// after a 700 ms pause in typing. For example, typing "a" and then "b" quickly fires once,
        /// with the filter "ab".
        /// </summary>
        private void SearchBarOnTextChanged(object sender, TextChangedEventArgs textChangedEventArgs)
        {
            _refreshTimer.Change(700, Timeout.Infinite);
            _textFilter = textChangedEventArgs.NewTextValue;
        }

        private void ShowRecordTapped(object sender, EventArgs eventArgs)
        {
            var cell = (DataListCell) sender;
            ShowCardDetails(cell.RowIndex);
        }

        /// <summary>
        /// This is the timer callback. It runs off the UI thread, so it only schedules the
        /// parameterless Refresh on the main thread.
        /// </summary>
        void Refresh(object arg)
        {
            Device.BeginInvokeOnMainThread(Refresh);
        }

        /// <summary>
        /// Reloads from scratch. The current filter goes into the view model, which queries the
        /// first page again. The list contents are then replaced with the new table and its mobile
        /// header mapping.
        /// </summary>
        void Refresh()
        {
            ContainerPage.LoadInBackground(
                () =>
                {
                    ViewModel.SearchString = _textFilter;
                    ViewModel.Refresh();
                },
                LangHelper.T("6622#Daten werden geladen..."),
                () =>
                {
                    _dataList.Refresh(
                        ViewModel.Result.DataTableSurrogate,
                        ViewModel.Result.FieldMapperIsHeaderInMobile());
                });
        }

        /// <summary>
        /// Appends the next page. The view model merges the new page into Result, and AddItems then
        /// receives the whole merged table on the main thread.
        /// </summary>
        void LoadMoreData(object sender, EventArgs e)
        {
            ContainerPage.LoadInBackground(
                () =>
                {
                    ViewModel.LoadMoreData();
                },
                LangHelper.T("6622#Daten werden geladen..."),
                () =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        _dataList.AddItems(
                    ViewModel.Result.DataTableSurrogate,
                    ViewModel.Result.FieldMapperIsHeaderInMobile());
                    });
                });
        }
    }
}
