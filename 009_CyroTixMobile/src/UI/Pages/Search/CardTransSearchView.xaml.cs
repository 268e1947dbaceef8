using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.DefLib.Access.DB;
using CyroTix.DefLib.Access.View;
using CyroTix.DefLib.Access.View.Mobile;
using CyroTix.Mobile.Helper.Permission;
using CyroTix.Mobile.Helper.UI;
using CyroTix.Mobile.Interface.UI;
using CyroTix.Mobile.Model;
using CyroTix.Mobile.Model.ViewModel;
using CyroTix.Mobile.UI.Pages.Card;
using CyroTix.Mobile.UI.Pages.Card.Model;
using CyroTix.MultiLang;
using Xamarin.Forms;

namespace CyroTix.Mobile.UI.Pages.Search
{
    /// <summary>
    /// This content lists all found transactions and can search those by text.
    /// </summary>
    public partial class CardTransSearchView : ContentView, IContentView, IDisposable
    {
        /// <summary>
        /// All models to be searched
        /// </summary>
        private readonly TransModel _model;

        /// <summary>
        /// All TranseModels
        /// </summary>
        private List<CardTransSearchResultViewModel> _allTranseModels = [];

        /// <summary>
        /// Helper to color the rows mono-chromatically
        /// </summary>
        private bool _isRowEven;

        /// <summary>
        /// Default constructor. Normally you wouldn't call this but the constructor that takes the
        /// models, because those contain titles etc.
        /// </summary>
        private CardTransSearchView()
        {
            InitializeComponent();
            LabelNoResults.Text = LangHelper.T("9739#Keine Ergebnisse");
        }

        /// <summary>
        /// Case 1: This page is the initial search
        /// Case 2: This page was triggered by a QR Code and navigated to again
        /// Case 3: Search results viewmodels are given
        /// </summary>
        /// <exception cref="ArgumentNullException"></exception>
        public CardTransSearchView(TransModel model, string searchQuery, NavPage containerPage, 
            List<CardTransSearchResultViewModel>? searchResultViewModels) : this()
        {
            // The search placeholder is taken from the transaction table's name, so a model
            // without a table number cannot be shown here.
            if (!model.TransTableNo.HasValue)
            {
                throw new ArgumentNullException(nameof(model), "TransTableNo cant be null");
            }
            _model = model;
            SearchBar.SearchPlaceholder = (string)DefViewWorld
                .CreateDefViewWorld()
                .Tables(model.TransTableNo.Value).Name;

            // ContainerPage must be set before Search, because Search loads through
            // ContainerPage.LoadInBackground.
            ContainerPage = containerPage;
            Search(searchQuery, searchResultViewModels);

            // Only saves of records in this view's table matter; a saved record that is not in the
            // list is ignored rather than added.
            MessagingCenter.Subscribe<CardModelAdapter>(this, "Save", savedModelAdapter =>
            {
                if (savedModelAdapter.TableNo != model.TableNo)
                {
                    return;
                }
                var searchResultViewModel = _allTranseModels.FirstOrDefault(m => m.ModelRecord.Key.UniqueId == savedModelAdapter.ModelRecord.Key.UniqueId);
                if (searchResultViewModel != null)
                {
                    searchResultViewModel.UiRefresh();
                    // The filter is reapplied with the text currently in the search bar.
                    UpdateSearchResult(SearchBar.Text);
                }
            });
            
            MessagingCenter.Subscribe<CardModelAdapter>(this, "Delete", deletedModelAdapter =>
            {
                if (deletedModelAdapter.TableNo != model.TableNo)
                {
                    return;
                }
                // If the deleted record is not in the list, FirstOrDefault gives null and Remove
                // finds nothing, so the list stays the same and the alert is still shown.
                var searchResultViewModel = _allTranseModels.FirstOrDefault(m => m.ModelRecord.Key.UniqueId == deletedModelAdapter.ModelRecord.Key.UniqueId);
                _allTranseModels.Remove(searchResultViewModel!);
                UpdateSearchResult(SearchBar.Text);
                ContainerPage.ShowAlert(LangHelper.T("3423#Datensatz wurde gelöscht"));
            });
        }

        /// <summary>
        /// The <see cref="NavPage"/> containing this View
        /// </summary>
        public NavPage ContainerPage { get; set; }

        /// <summary>
        /// Gets custom buttons to be statically rendered at the bottom of the window.
        /// </summary>
        public List<CustomButtonModel>? StaticButtons => null;

        /// <summary>
        /// This method also should exist in the codebehind since xaml is not able to contain this call
        /// </summary>
        private void Search(string searchQuery, List<CardTransSearchResultViewModel> searchResultViewModels = null)
        {
            ContainerPage.LoadInBackground(() =>
            {
                // Given results are used as they are; only when none are passed is the search run
                // against the model.
                _allTranseModels = searchResultViewModels ?? SearchHelper.TransSearch(_model);
                var model = _allTranseModels.FirstOrDefault();

                // Headers are set only when there is at least one result, because their names come
                // from the first result's mobile view.
                if (model != null)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // The second column shows field 2 and the third column shows field 1, so
                        // headers and cells are not in field order.
                        Header1.Text = (string)(model?.MobileView?.Fields[0] as MobileField)?.Field.Name;
                        Header2.Text = (string)(model?.MobileView?.Fields[2] as MobileField)?.Field.Name;
                        Header3.Text = (string)(model?.MobileView?.Fields[1] as MobileField)?.Field.Name;
                    });
                }
            }, LangHelper.T("8728#Lade Suchseite..."),
            () => { SearchBar.Text = searchQuery; UpdateSearchResult(searchQuery); });
        }

        /// <summary>
        /// Filters the list whenever the search text changes
        /// </summary>
        private void SearchBar_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // The row shading restarts with each new filter so the first visible row is always the
            // light one.
            _isRowEven = false;
            UpdateSearchResult(e.NewTextValue);
        }

        /// <summary>
        /// Updates the search result.
        /// </summary>
        private void UpdateSearchResult(string? text, List<CardTransSearchResultViewModel> searchedresult = null)
        {
            // When a ready result list is passed, it is shown as it is and the text is not used
            // for filtering.
            var questions = searchedresult ?? _allTranseModels.Where(m => m.Contains(text)).ToList();
            SearchResultsListView.ItemsSource = questions;
            LabelNoResults.IsVisible = !questions.Any();
        }

        /// <summary>
        /// If a result from the list is tapped, this event is called
        /// </summary>
        private void SearchResultsListView_OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Setting SelectedItem back to null after navigating raises this event again with a
            // null item, which is ignored here.
            if (e.SelectedItem == null)
            {
                return;
            }

            var model = (TransModel)e.SelectedItem;
            ContainerPage.LoadInBackground(() => model, 
                LangHelper.T("8916#Voriger \"{0}\" wird geladen", model.Key.DefDb().Singular), model =>
            {
                var cardTransPage = new CardTransPage(ContainerPage, model);
                Helper.UI.NavigationHelper.ShowPage(ContainerPage, cardTransPage);
                SearchResultsListView.SelectedItem = null;
            });
        }

        /// <summary>
        /// Event rasied if '+' is tapped
        /// </summary>
        private async void SearchBar_OnAddButtonTapped(object sender, EventArgs e)
        {
            if (!_model.IsEnabledAddButton)
            {
                return;
            }

            await AnimationHelper.AnimatePress(sender);
            // New runs in the background, and the card page is built only once the new record
            // exists.
            ContainerPage.LoadInBackground(() => _model.New(), 
                LangHelper.T("8919#Neuer \"{0}\" wird hinzugefügt", _model.Key.DefDb().Singular), newTrans =>
                {
                    Helper.UI.NavigationHelper.ShowPage(ContainerPage, () => new CardTransPage(ContainerPage, newTrans));
                });
        }

        /// <summary>
        /// Event raised if the QR code icon is tapped. This opens the scanning page.
        /// </summary>
        private async void SearchBar_OnQrCodeTapped(object sender, EventArgs e)
        {
            // Without camera permission nothing happens, not even the press animation.
            var permission = await PermissionManager.CheckPermission(PermissionType.Camera);
            if (!permission)
            {
                return;
            }
            await AnimationHelper.AnimatePress(sender);
            var scanPage = new QrCodeScanPage();
            scanPage.OnScanResult += result =>
            {
                string? id = result;
                if (string.IsNullOrEmpty(id))
                {
                    return;
                }
                // Handle scan result to navigate
                var results = _allTranseModels.Where(t=>t.Contains(id)).ToList();
                // Zero or several matches are shown as a filtered list. Only exactly one match
                // opens its card directly.
                if (results.Count != 1)
                {
                    UpdateSearchResult(id, results);
                    // The text is set without raising TextChanged, so the list just shown is not
                    // filtered again.
                    SearchBar.SetTextWithoutEvent(id);
                    return;
                }
                var cardTransPage = new CardTransPage(ContainerPage, (TransModel)results.First());
                Helper.UI.NavigationHelper.ShowPage(ContainerPage, cardTransPage);
            };
            await Navigation.PushModalAsync(scanPage, false);
        }

        /// <summary>
        /// Colors the rows monochromatically
        /// </summary>
        private void Cell_OnAppearing(object sender, EventArgs e)
        {
            var cell = (ViewCell)sender;
            if (cell.View != null)
            {
                // Shading depends on the order in which cells appear, so rows recycled while
                // scrolling may not keep a strict alternation.
                cell.View.BackgroundColor = _isRowEven ? Color.FromHex("#F2F1F4") : Color.White;
            }

            _isRowEven = !_isRowEven;
        }
        /// <summary>
        /// If list is updated (refreshed). For example if the offline sync is used
        /// </summary>
        private void SearchResultsListView_OnRefreshing(object sender, EventArgs e)
        {
            // Search runs in the background, so IsRefreshing is cleared right away and does not
            // wait for the new results.
            Search(SearchBar.Text);
            SearchResultsListView.IsRefreshing = false;
        }

        /// <summary>
        /// Event subscriber cleanup
        /// </summary>
        public void Dispose()
        {
            // Both subscriptions hold this view, so Dispose must be called when the page closes or
            // the handlers keep firing.
            MessagingCenter.Unsubscribe<CardModelAdapter>(this, "Save");
            MessagingCenter.Unsubscribe<CardModelAdapter>(this, "Delete");
        }
    }
}
