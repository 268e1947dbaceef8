/*
 * Builds a search screen for the records of one table: a search bar on top, a two-line column
 * header under it, and a pull-to-refresh list of result rows below. Typing, pulling to refresh,
 * tapping the bar's refresh button and receiving "Save" or "Delete" messages all end in Search.
 * Search passes a result producer to ContainerPage.LoadInBackground, and FillViewWithResult turns
 * the returned DataTableSurrogate rows into CardSearchResultCell items and refreshes the header
 * labels. Tapping a row either raises ListViewItemTapped after closing the modal page, or opens
 * the card details. Scanning a QR code searches the scanned text and opens the card directly when
 * exactly one record matches. Dispose must be called to remove the MessagingCenter subscriptions
 * made during construction.
 */
namespace CyroTix.Mobile.UI.Pages.Search
{
    using DefLib.Access.View;
    using Framework.Logging;
    using Helper;
    using Helper.Converters;
    using Helper.Permission;
    using Helper.UI;
    using Interface.UI;
    using Model;
    using Model.ViewModel;
    using MultiLang;
    using Server.DbLayer.Api.Lib.Util;
    using Settings;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;
    using Toolkit.Serialization;
    using UI.Controls.Primitive;
    using UI.Pages.Card.Model;
    using UI.Settings;
    using static UI.Settings.UiResource;
    using Xamarin.Forms;
    using Xamarin.Forms.Internals;
    using View = Xamarin.Forms.View;
    using ColumnDefinition = Xamarin.Forms.ColumnDefinition;
    using RowDefinition = Xamarin.Forms.RowDefinition;

    public class CardSearchView : RelativeLayout, IContentView, IDisposable
    {
        #region fields
        protected readonly SearchBar _searchBar;
        /// <summary>
        /// Flipped every time CreateDatatemplate builds a cell, so cells built one after another
        /// get alternating backgrounds.
        /// </summary>
        private bool _dataTemplateColor;
        /// <summary>
        /// Header1, the bullet separator and Header2 share the header grid's first row in columns 0
        /// to 2; Header3 takes the second row and spans all three columns.
        /// </summary>
        protected Label Header1;
        protected Label Header2;
        protected Label Header3;
        /// <summary>
        /// Never 0, because the public constructor rejects 0; used for the placeholder, every
        /// search call, the header definitions and navigation to details.
        /// </summary>
        protected readonly int TableNo;
        /// <summary>
        /// ParentTblNo and ParentKey are null when built through the shorter constructors, and are
        /// forwarded unchanged to each SearchHelper.CardSearch call.
        /// </summary>
        protected readonly int? ParentTblNo;
        protected readonly Guid? ParentKey;
        protected CustomListView SearchResultsListView;
        /// <summary>
        /// Holds the item of the most recent tap that carried a CardSearchResultCell.
        /// </summary>
        private CardSearchResultCell _pervSelectedCell;

        #endregion

        #region events
        /// <summary>
        /// When ListViewItemTapped has a handler, a row tap closes the modal page and raises it
        /// instead of opening card details.
        /// </summary>
        public EventHandler<SelectedItemChangedEventArgs> ListViewItemSelected;
        public EventHandler<TappedEventArgs> ListViewItemTapped;
        #endregion

        /// <summary>
        /// Passes "*" as the query, which Search also uses in place of an empty text.
        /// </summary>
        public CardSearchView(int tableNo, NavPage containerPage)
            : this(tableNo, "*", containerPage)
        { }

        /// <summary>
        /// Passes no parent table and no parent key.
        /// </summary>
        public CardSearchView(int tableNo, string searchQuery, NavPage containerPage, DataTableSurrogate searchedDataTableSurrogate = null)
            : this(tableNo, null, null, searchQuery, containerPage, searchedDataTableSurrogate)
        { }

        /// <summary>
        /// The private constructor runs first and builds the layout, so _searchBar and
        /// SearchResultsListView already exist when the handlers are attached here. A non-null
        /// searchedDataTableSurrogate is shown as is instead of starting a new query.
        /// </summary>
        public CardSearchView(int tableNo, int? parentTblNo, Guid? parentKey, string searchQuery, NavPage containerPage, DataTableSurrogate searchedDataTableSurrogate = null)
            : this()
        {
            if (tableNo == 0)
                throw new ArgumentException("table may never be 0", nameof(tableNo));

            ParentTblNo = parentTblNo;
            ParentKey = parentKey;
            // ContainerPage must be assigned before the Search call below, because Search calls
            // ContainerPage.LoadInBackground.
            ContainerPage = containerPage;
            TableNo = tableNo;

            _searchBar.RefreshTapped += SearchResultsListViewOnRefreshing;
            _searchBar.QrCodeTapped += async (sender, args) => await QrcodeOnTapped(sender);
            _searchBar.AddButtonTapped += async (sender, args) => await OnClickNewCard(sender);

            _searchBar.SearchPlaceholder = DefUtils.DefDb(TableNo).Name;
            // A "*" query is left out of the bar, which keeps the placeholder visible; any other
            // query is written into it without raising TextChanged, so the Search call below is
            // the only search started.
            if (searchQuery != "*")
                _searchBar.SetTextWithoutEvent(searchQuery);

            Search(searchQuery, searchedDataTableSurrogate);
        }

        /// <summary>
        /// Lays out the bar, the header and the list with RelativeLayout constraints, each placed
        /// below the previous one, and subscribes to the "Save" and "Delete" messages. It does not
        /// set ContainerPage, so it is only usable through the public constructor.
        /// </summary>
        private CardSearchView()
        {
            VerticalOptions = LayoutOptions.FillAndExpand;
            HorizontalOptions = LayoutOptions.FillAndExpand;

            _searchBar = new SearchBar();
            // Every text change runs a search; see SearchEntry_OnTextChanged.
            _searchBar.TextChanged += SearchEntry_OnTextChanged;

            #region SearchBar
            Children.Add(
                _searchBar,
                Constraint.Constant(0),
                Constraint.Constant(0),
                Constraint.RelativeToParent(parent => parent.Width),
                Constraint.RelativeToParent(parent => _searchBar.HeightRequest));
            #endregion

            var searchResultsListViewHeader = new Grid
            {
                HeightRequest = 60,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = UiConst.SearchHeaderBackgroundColor,
                Margin = new Thickness(2, 0, 2, 0),
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = GridLength.Auto},
                    new ColumnDefinition { Width = GridLength.Auto},
                    new ColumnDefinition { Width = GridLength.Auto}
                },
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = GridLength.Auto},
                    new RowDefinition { Height = GridLength.Auto}
                }
            };

            #region headerLable
            Header1 = new Label
            {
                Margin = new Thickness(10, 0, 0, 0),
                FontSize = UiConst.GroupHeaderFontSize,
                FontAttributes = FontAttributes.None,
                VerticalTextAlignment = TextAlignment.Start,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Color.White
            };
            Grid.SetColumn(Header1, 0);
            Grid.SetRow(Header1, 0);
            searchResultsListViewHeader.Children.Add(Header1);

            var sep = new Label
            {
                Text = "•",
                Margin = new Thickness(5, 0, 0, 0),
                FontSize = UiConst.GroupHeaderFontSize,
                FontAttributes = FontAttributes.None,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Color.White
            };
            Grid.SetColumn(sep, 1);
            Grid.SetRow(sep, 0);
            searchResultsListViewHeader.Children.Add(sep);

            Header2 = new Label
            {
                Margin = new Thickness(5, 0, 0, 0),
                FontSize = UiConst.GroupHeaderFontSize,
                FontAttributes = FontAttributes.None,
                VerticalTextAlignment = TextAlignment.Start,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Color.White
            };
            Grid.SetColumn(Header2, 2);
            Grid.SetRow(Header2, 0);
            searchResultsListViewHeader.Children.Add(Header2);

            Header3 = new Label
            {
                Margin = new Thickness(10, 0, 0, 0),
                FontSize = UiConst.SearchViewHeaderTextSize,
                FontAttributes = FontAttributes.None,
                VerticalTextAlignment = TextAlignment.Start,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Color.White
            };
            Grid.SetColumn(Header3, 0);
            Grid.SetRow(Header3, 1);
            Grid.SetColumnSpan(Header3, 3);
            searchResultsListViewHeader.Children.Add(Header3);
            #endregion

            #region searchResultsListViewHeader
            // The header's Y is the bar's Y plus its HeightRequest, so it tracks the bar's
            // requested height rather than its measured height.
            Children.Add(
                searchResultsListViewHeader,
                Constraint.RelativeToParent(parent => parent.X),
                Constraint.RelativeToView(_searchBar, (parent, view) => view.Y + view.HeightRequest),
                Constraint.RelativeToParent(parent => parent.Width),
                Constraint.RelativeToParent(parent => searchResultsListViewHeader.HeightRequest));
            #endregion

            #region SearchResultsListView
            SearchResultsListView = new CustomListView
            {
                Margin = new Thickness(2, 0, 2, 0),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowHeight = 58,
                SeparatorVisibility = SeparatorVisibility.Default,
                SeparatorColor = Color.Silver,
                IsPullToRefreshEnabled = true,
                ItemTemplate = new DataTemplate(CreateDatatemplate)
            };

            // The list starts directly below the header at the header's HeightRequest.
            Children.Add(SearchResultsListView,
                Constraint.RelativeToParent(parent => parent.X),
                Constraint.RelativeToView(searchResultsListViewHeader, (parent, view) => view.Y + searchResultsListViewHeader.HeightRequest),
                Constraint.RelativeToParent(parent => parent.Width),
                Constraint.RelativeToParent(parent => parent.Height - 120));

            SearchResultsListView.ItemTapped += (s, e) => { };

            SearchResultsListView.Refreshing += SearchResultsListViewOnRefreshing;
            #endregion

            #region MessagingCenter.Subscribe

            // Any CardModelAdapter that sends "Save" re-runs the current search so the list shows
            // the saved record's state; the subscription is keyed to this instance and removed in
            // Dispose.
            MessagingCenter.Subscribe<CardModelAdapter>(this, "Save", savedModelAdapter =>
            {
                Search(_searchBar.Text);
            });

            // A delete re-runs the current search and shows a confirmation alert on ContainerPage.
            MessagingCenter.Subscribe<CardModelAdapter>(this, "Delete", deletedModelAdapter =>
            {
                Search(_searchBar.Text);
                ContainerPage.ShowAlert(LangHelper.T("3423#Datensatz wurde gelöscht"));
            });

            #endregion


        }


        /// <summary>
        /// Shared by the list's pull-to-refresh and the search bar's refresh button. IsRefreshing
        /// is reset right after Search returns, because Search only hands the query to
        /// LoadInBackground and does not wait for the results.
        /// </summary>
        private void SearchResultsListViewOnRefreshing(object sender, EventArgs eventArgs)
        {

            Search(_searchBar.Text);
            SearchResultsListView.IsRefreshing = false;
        }

        /// <summary>
        /// Builds the row view: card id in the top left, card name in the top right filling the
        /// remaining width, and the details line across both columns underneath. All three labels
        /// bind to properties of the row's CardSearchResultCell by the names held in
        /// SearchResultsConst.
        /// </summary>
        private ViewCell CreateDatatemplate()
        {
            var nestedGrid = new Grid
            {
                Padding = new Thickness(0, 0, 0, 0),
                Margin = new Thickness(0, 0, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition {Width = GridLength.Auto},
                    new ColumnDefinition {Width = GridLength.Star}
                },
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition {Height = GridLength.Auto},
                    new RowDefinition {Height = GridLength.Auto}
                },
                BackgroundColor = _dataTemplateColor ? Color.FromHex("#F2F1F4") : Color.White
            };
            _dataTemplateColor = !_dataTemplateColor;

            var cardIdLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalTextAlignment = TextAlignment.Start,
                HorizontalTextAlignment = TextAlignment.Start,
                FontAttributes = FontAttributes.None,
                FontSize = UiConst.GroupHeaderFontSize,
                Margin = new Thickness(10, 4, 0, -2),
                TextColor = Color.FromHex("#3A9CCE")
            };
            cardIdLabel.SetBinding(Label.TextProperty, SearchResultsConst.CardId.ToString());
            nestedGrid.Children.Add(cardIdLabel, 0, 0);

            var cardDetailsLabel = new Label
            {
                TextColor = Color.FromHex("#67615d"),
                FontAttributes = FontAttributes.None,
                FontSize = UiConst.SearchViewHeaderTextSize,
                Margin = new Thickness(10, -2, 0, 4),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            cardDetailsLabel.SetBinding(Label.TextProperty, SearchResultsConst.CardDetails.ToString());
            // Passing left 0, right 2, top 1, bottom 2 makes the details label cover both columns
            // of the second row.
            nestedGrid.Children.Add(cardDetailsLabel, 0, 2, 1, 2);

            var cardNameLabel = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalTextAlignment = TextAlignment.Start,
                HorizontalTextAlignment = TextAlignment.Start,
                FontAttributes = FontAttributes.None,
                FontSize = UiConst.GroupHeaderFontSize,
                Margin = new Thickness(0, 4, 0, -2),
                TextColor = Color.FromHex("#3A9CCE"),
                LineBreakMode = LineBreakMode.TailTruncation
            };
            cardNameLabel.SetBinding(Label.TextProperty, SearchResultsConst.CardName.ToString(), converter: new DotStringConverter());
            nestedGrid.Children.Add(cardNameLabel, 1, 0);


            var tapGestureRecognizer = new TapGestureRecognizer();
            // Binding the command parameter to "." hands the row's whole CardSearchResultCell to
            // ListView_ItemTapped through TappedEventArgs.Parameter.
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            tapGestureRecognizer.Tapped += ListView_ItemTapped;

            nestedGrid.GestureRecognizers.Add(tapGestureRecognizer);

            return new ViewCell { View = nestedGrid };
        }
        /// <summary>
        /// Read from the application settings on each access, with 100 when the key
        /// "CardSearchResultsCount" has no value; it is passed to every CardSearch call.
        /// </summary>
        private static int ItemsShownCount => ApplicationSettings.GetIntValueByKey("CardSearchResultsCount", 100);

        public NavPage ContainerPage { get; set; }

       
        /// <summary>
        /// Plays the press animation, stops when camera permission is not granted, and otherwise
        /// opens the scanner page as a modal page. The scanner's result is handled in the
        /// OnScanResult callback.
        /// </summary>
        protected virtual async Task QrcodeOnTapped(object qrImage)
        {
            await AnimationHelper.AnimatePress(qrImage);

            if (!await PermissionManager.CheckPermission(PermissionType.Camera))
                return;

            var scanPage = new QrCodeScanPage();
            scanPage.OnScanResult += (result) =>
            {
                var barcodeResult = result;

                // An empty scan result triggers nothing, and the current list stays as it is.
                if (string.IsNullOrEmpty(barcodeResult))
                    return;

                // Searches the scanned text directly instead of going through Search, so the
                // record count can be checked before anything is shown.
                ContainerPage.LoadInBackground(
                    () => SearchHelper.CardSearch(TableNo, ParentTblNo, ParentKey, barcodeResult, ItemsShownCount),
                    LangHelper.T("8728#Lade Suchseite..."),
                    (searchResult) =>
                    {
                        // With zero or several matches, the fetched table is passed to Search,
                        // which shows it without querying again, and the bar shows the scanned
                        // text without starting another search. Example: 3 matches put 3 rows in
                        // the list; exactly 1 match skips the list.
                        if (searchResult.RecordCount != 1)
                        {
                            Search(barcodeResult, searchResult);
                            _searchBar.SetTextWithoutEvent(barcodeResult);
                        }
                        else
                        {
                            // A single match opens the card details when column 0 holds a Guid
                            // text; otherwise it falls back to listing the single row.
                            if (Guid.TryParse(searchResult.GetValue(0, 0).ToString(), out Guid uniqueId))
                                NavigationHelper.PreloadAndToCardDetails(ContainerPage, TableNo, uniqueId, true);
                            else
                            {
                                Search(barcodeResult, searchResult);
                                _searchBar.SetTextWithoutEvent(barcodeResult);
                            }
                        }
                    });
            };

            await Navigation.PushModalAsync(scanPage, false);
        }




        /// <summary>
        /// Raised by the row's tap gesture recognizer and not by the ListView itself. Arguments
        /// that are not TappedEventArgs, or a parameter that is not a CardSearchResultCell, end the
        /// method without any action.
        /// </summary>
        private async void ListView_ItemTapped(object sender, EventArgs ee)
        {
            if (!(ee is TappedEventArgs e))
                return;

            await AnimationHelper.AnimatePress(sender);

            if (!(e.Parameter is CardSearchResultCell result))
                return;

            _pervSelectedCell = result;

            if (ListViewItemTapped != null)
            {
                // The modal page is closed first, and the handlers then receive the original
                // sender and arguments, whose Parameter is the tapped CardSearchResultCell.
                await Navigation.PopModalAsync();
                ListViewItemTapped?.Invoke(sender, e);
            }
            else
                NavigationHelper.PreloadAndToCardDetails(ContainerPage, TableNo, result.UniqueId, true);
        }



        /// <summary>
        /// Searches with the bar's current text on the main thread, once for every change, so
        /// typing "abc" queues three searches for "a", "ab" and "abc".
        /// </summary>
        private void SearchEntry_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                Search(_searchBar.Text);
            });
        }

        /// <summary>
        /// Opens the details page with no record id. Any exception is logged, and a warning alert
        /// is shown only when a ContainerPage exists to show it on.
        /// </summary>
        private async Task OnClickNewCard(object sender)
        {
            try
            {
                await AnimationHelper.AnimatePress(sender);
                NavigationHelper.PreloadAndToCardDetails(ContainerPage, TableNo, null, false);
            }
            catch (Exception ex)
            {
                LogWrapper.LogException(ex, $"Method: {nameof(OnClickNewCard)}");

                if (ContainerPage is null)
                    return;

                AlertHelper.DisplayAlert(
                    ContainerPage,
                    DisplayMessage.AlertWarningTitle,
                    DisplayMessage.CardSearchCreateNewCardObjFailed,
                    null,
                    DisplayMessage.AlertCancelText);
            }
        }

        /// <summary>
        /// This view adds no static buttons; the getter always returns null.
        /// </summary>
        public List<CustomButtonModel> StaticButtons { get => null; }
        /// <summary>
        /// Empty or null text becomes "*". The producer passed to LoadInBackground returns the
        /// tuple that FillViewWithResult takes apart: the given table when one is passed, otherwise
        /// a fresh GetSearchResult call, together with the text actually searched.
        /// </summary>
        protected void Search(string searchText, DataTableSurrogate searchedDataTableSurrogate = null)
        {
            if (string.IsNullOrEmpty(searchText))
                searchText = "*";

            ContainerPage.LoadInBackground(
                () => (searchedDataTableSurrogate ?? GetSearchResult(searchText), searchText),
                LangHelper.T("8728#Lade Suchseite..."),
                FillViewWithResult);
        }

        /// <summary>
        /// Overridable query step; the base version asks SearchHelper for at most ItemsShownCount
        /// records of TableNo, scoped by the parent values.
        /// </summary>
        protected virtual DataTableSurrogate GetSearchResult(string searchText)
        {
            return SearchHelper.CardSearch(TableNo, ParentTblNo, ParentKey, searchText, ItemsShownCount);
        }

        /// <summary>
        /// Expects the columns in this order: 0 the record Guid, 1 the card id, 2 the card name, 3
        /// and onward the detail values.
        /// </summary>
        private void FillViewWithResult((DataTableSurrogate searchedDataTableSurrogate, string searchText) ret)
        {
            var (searchedDataTableSurrogate, searchText) = ret;

            var list = new List<CardSearchResultCell>();
            for (var x = 0; x < searchedDataTableSurrogate.RecordCount; x++)
            {
                var detailsStringBuilder = new StringBuilder();

                // Example: a row whose columns 3 to 5 hold "8000", "" and "Zurich" builds "8000 |
                // Zurich | "; empty values are skipped together with their separator.
                if (searchedDataTableSurrogate.DataColumnSurrogates.Length > 3)
                {
                    var zip = searchedDataTableSurrogate.GetValue(x, 3)?.ToString();
                    if (!string.IsNullOrEmpty(zip))
                    {
                        detailsStringBuilder.Append(zip);
                        detailsStringBuilder.Append(" | ");
                    }
                    for (var i = 4; i < searchedDataTableSurrogate.ColumnCount; i++)
                    {
                        var value = searchedDataTableSurrogate.GetValue(x, i)?.ToString();
                        if (!string.IsNullOrEmpty(value))
                        {
                            detailsStringBuilder.Append(value);
                            detailsStringBuilder.Append(" | ");
                        }
                    }
                }

                // Tables with at most two columns give an empty name, and a null value in column 2
                // also becomes an empty name further down.
                var cardName = searchedDataTableSurrogate.DataColumnSurrogates.Length > 2 ? searchedDataTableSurrogate.GetValue(x, 2)?.ToString() : string.Empty;

                var cardGuidString = searchedDataTableSurrogate.GetValue(x, 0);
                // Column 0 may arrive as a Guid or as text; text that does not parse leaves
                // cardGuid as Guid.Empty, and the row is still added.
                if (!(cardGuidString is Guid cardGuid))
                    Guid.TryParse(cardGuidString?.ToString(), out cardGuid);

                var searchResultCell = new CardSearchResultCell(
                    cardGuid,
                    cardName ?? string.Empty,
                    TableNo,
                    detailsStringBuilder.ToString().Trim().TrimEnd('|'),
                    searchedDataTableSurrogate.GetValue(x, 1)?.ToString());

                list.Add(searchResultCell);
            }

            // The list is replaced as a whole on each search, so earlier results are never merged
            // with new ones.
            SearchResultsListView.ItemsSource = list;
            SetHeaderText(searchText);
        }

        /// <summary>
        /// Takes the header texts from the first three search fields of the table's search view
        /// definition and uses fixed English fallbacks when there are fewer fields. Any exception
        /// is logged, and the labels keep their previous text.
        /// </summary>
        protected virtual void SetHeaderText(string searchText)
        {

            try
            {
                var dvt = DefViewWorld.CreateDefViewWorld().Tables(TableNo);

                var searchFields = dvt.SearchView.SearchFields.ToList();

                Header1.Text = searchFields.Count > 0 ? searchFields[0]?.Name : "Card Id";
                Header2.Text = searchFields.Count > 1 ? searchFields[1]?.Name : "Card Name";
                Header3.Text = searchFields.Count > 2 ? searchFields[2]?.Name : "Card Details";
            }
            catch (Exception ex)
            {
                LogWrapper.LogException(ex, $"Method: {nameof(SetHeaderText)}");
            }
        }


        /// <summary>
        /// Removes the two subscriptions made in the private constructor; without this call, "Save"
        /// and "Delete" messages keep running Search on this view.
        /// </summary>
        public void Dispose()
        {
            MessagingCenter.Unsubscribe<CardModelAdapter>(this, "Save");
            MessagingCenter.Unsubscribe<CardModelAdapter>(this, "Delete");
        }
    }
}
