/*
 * Shows a searchable list of UTrans records, loaded in the background, filtered by the search bar
 * text, and opens a card page for a selected, scanned or newly added record. _allTranseModels
 * holds every loaded result. Search replaces it, a "Delete" message removes from it, and each
 * filter step reads from it without changing it. The constructor subscribes to "Save" and "Delete"
 * messages for the same table so the list stays current. Dispose removes those subscriptions. Row
 * background colors alternate through _isRowEven, which each appearing cell flips.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.DefLib.Access;
using CyroTix.DefLib.Access.View;
using CyroTix.DefLib.Access.View.Htm;
using CyroTix.DefLib.Access.View.Mobile;
using CyroTix.Framework.Container;
using CyroTix.Mobile.Helper;
using CyroTix.Mobile.Helper.UI;
using CyroTix.Mobile.Interface.UI;
using CyroTix.Mobile.Model;
using CyroTix.Mobile.Model.ViewModel;
using CyroTix.Mobile.UI.Controls.Primitive;
using CyroTix.Mobile.UI.Pages.Card;
using CyroTix.Mobile.UI.Pages.Card.Model;
using CyroTix.MultiLang;
using CyroTix.Server.VfmApi;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyroTix.Mobile.UI.Pages.Search
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CardUTransSearchView : ContentView, IContentView, IDisposable
    {
        /// <summary>
        /// Full unfiltered result set; the list view only ever shows a filtered copy of it or a
        /// list passed in by the caller.
        /// </summary>
        private List<CardUTransSearchResultViewModel> _allTranseModels = new List<CardUTransSearchResultViewModel>();
        private readonly UTransModel _model;
        /// <summary>
        /// Flipped by every appearing cell and reset to false only when the search text changes, so
        /// after a refresh the first row's color depends on the earlier flips.
        /// </summary>
        private bool _isRowEven;

        #region Constructor

        /// <summary>
        /// The public constructor chains to this one, so the XAML is built and the empty-result
        /// label is localized before any field is set.
        /// </summary>
        private CardUTransSearchView()
        {
            InitializeComponent();

            LabelNoResults.Text = LangHelper.T("9739#Keine Ergebnisse");
        }

        public CardUTransSearchView(UTransModel model, string searchQuery, NavPage containerPage, List<CardUTransSearchResultViewModel> searchResultViewModels)
            : this()
        {
            _model = model;

            // The placeholder is the name of the table that the model's inner record key points
            // to.
            SearchBar.SearchPlaceholder = DefViewWorld.CreateDefViewWorld().Tables(_model.InnerRecord.Key.DefDbTableNo).Name;

            ContainerPage = containerPage;
            // ContainerPage must be set before this call, because Search runs its load through it.
            Search(searchQuery, searchResultViewModels);

            MessagingCenter.Subscribe<CardModelAdapter>(this, "Save", delegate (CardModelAdapter savedModelAdapter)
            {
                // Messages for records of other tables are ignored.
                if (savedModelAdapter.TableNo != model.TableNo) return;

                // Records are matched by unique id; if none matches, nothing is refreshed or
                // re-filtered.
                var _m = _allTranseModels.FirstOrDefault(m => m.ModelRecord.Key.UniqueId == savedModelAdapter.ModelRecord.Key.UniqueId);
                if (_m != null)
                {
                    _m.UiRefresh();
                    // The list is filtered anew by the text now in the search bar.
                    UpdateSearchResult(SearchBar.Text);
                }
            });

            MessagingCenter.Subscribe<CardModelAdapter>(this, "Delete", delegate (CardModelAdapter deletedModelAdapter)
            {
                if (deletedModelAdapter.TableNo != model.TableNo) return;

                var _m = _allTranseModels.FirstOrDefault(m => m.ModelRecord.Key.UniqueId == deletedModelAdapter.ModelRecord.Key.UniqueId);
                // When no record matched, _m is null and Remove changes nothing, but the list is
                // still re-filtered and the alert still shows.
                _allTranseModels.Remove(_m);

                UpdateSearchResult(SearchBar.Text);

                ContainerPage.ShowAlert(LangHelper.T("3423#Datensatz wurde gelöscht"));
            });
        }

        private void Search(string searchQuery, List<CardUTransSearchResultViewModel> searchResultViewModels = null)
        {
            ContainerPage.LoadInBackground(
                () =>
                {
                    // A list passed in is used as is; only without one is SearchHelper queried, as
                    // a pull-to-refresh does.
                    _allTranseModels = searchResultViewModels ?? SearchHelper.UTransSearch(_model);

                    CardUTransSearchResultViewModel model = _allTranseModels.FirstOrDefault();

                    if (model != null)
                    {
                        // The column headers are UI controls, so they are set on the main thread
                        // from this background step.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            // Header1 takes view field 0, Header2 takes field 2 and Header3 takes
                            // field 1; a field that is not a MobileField leaves its header null.
                            Header1.Text = (model.MobileView.Fields[0] as MobileField)?.Field.Name;
                            Header2.Text = (model.MobileView.Fields[2] as MobileField)?.Field.Name;
                            Header3.Text = (model.MobileView.Fields[1] as MobileField)?.Field.Name;
                        });
                    }
                },
                LangHelper.T("8728#Lade Suchseite..."),
                () =>
                {
                    // The list is filled from the loaded records here: setting an unchanged text
                    // raises no TextChanged.
                    SearchBar.Text = searchQuery;
                    UpdateSearchResult(searchQuery);
                });
        }

        #endregion

        #region IContentView

        public NavPage ContainerPage { get; set; }
        public List<CustomButtonModel> StaticButtons => null;

        #endregion

        #region Event-Handler

        private void SearchBar_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            _isRowEven = false;

            UpdateSearchResult(e.NewTextValue);
        }

        /// <summary>
        /// A list given by the caller is shown unfiltered, as the QR scan does with its matches;
        /// otherwise the cache is filtered with Contains(text).
        /// </summary>
        private void UpdateSearchResult(string text, List<CardUTransSearchResultViewModel> searchedresult = null)
        {
            var result = searchedresult ?? _allTranseModels.Where(m => m.Contains(text)).ToList();

            SearchResultsListView.ItemsSource = result;
            // An empty result, from no matches or no loaded records, shows the "no results" label
            // instead.
            LabelNoResults.IsVisible = !result.Any();
        }

        private void SearchResultsListView_OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection after navigation raises this event again with null, and that
            // call returns here.
            if (e.SelectedItem == null) return;

            // The cast requires each list item to be a UTransModel.
            UTransModel model = (UTransModel)e.SelectedItem;

            ContainerPage.LoadInBackground(
                () =>
                {
                    // The background step only hands back the already selected model, while the
                    // loading message is shown.
                    return model;
                },
                LangHelper.T("8916#Voriger \"{0}\" wird geladen", model.Key.DefDb().Singular),
                prev =>
                {
                    var card = new CardUTransPage(ContainerPage, prev, false);
                    NavigationHelper.ShowPage(ContainerPage, card);

                    // Nach dem Verlassen der Page/Navigation soll das Item
                    // wieder deselektiert sein
                    SearchResultsListView.SelectedItem = null;
                });
        }

        private async void SearchBar_OnAddButtonTapped(object sender, EventArgs e)
        {
            // When adding is disabled, the tap does nothing, not even the press animation.
            if (!_model.IsEnabledAddButton) return;

            await AnimationHelper.AnimatePress(sender);

            // Create new card
            ContainerPage.LoadInBackground(
                () =>
                {
                    return _model.New();
                },
                LangHelper.T("8919#Neuer \"{0}\" wird hinzugefügt", _model.Key.DefDb().Singular),
                newUTrans =>
                {
                    NavigationHelper.ShowPage(ContainerPage, () => new CardUTransPage(ContainerPage, newUTrans, false));
                });
        }

        private async void SearchBar_OnQrCodeTapped(object sender, EventArgs e)
        {
            await AnimationHelper.AnimatePress(sender);

            // The press animation runs first, so a record without a trans table still animates and
            // then stops here.
            if (!_model.TransTableNo.HasValue) return;

            // Check permission
            if (!await Helper.Permission.PermissionManager.CheckPermission(Helper.Permission.PermissionType.Camera)) return;

            var qrScanPage = new QrCodeScanPage();

            qrScanPage.OnScanResult += result =>
            {
                var id = result;

                if (String.IsNullOrEmpty(id)) return;

                // The scanned id is matched against the whole cache, not against the current
                // filter.
                var accessibles = _allTranseModels.Where(t => t.Contains(id)).ToList();

                // Exactly one match opens its card at once; for zero or several matches the list
                // shows them, e.g. an empty list with the "no results" label.
                if (accessibles.Count == 1)
                {
                    var card = new CardUTransPage(ContainerPage, (UTransModel)accessibles.First(), false);

                    NavigationHelper.ShowPage(ContainerPage, card);

                    return;
                }

                UpdateSearchResult(id, accessibles);
                // The list was already filled from accessibles, so the bar only needs to show the
                // scanned id.
                SearchBar.SetTextWithoutEvent(id);
            };

            await Navigation.PushModalAsync(qrScanPage, false);
        }

        private void Cell_OnAppearing(object sender, EventArgs e)
        {
            var cell = (ViewCell)sender;

            if (cell.View != null)
            {
                cell.View.BackgroundColor = _isRowEven ? Color.FromHex("#F2F1F4") : Color.White;
            }

            // Flipping per appearing cell gives alternating colors as long as cells appear in row
            // order.
            _isRowEven = !_isRowEven;
        }

        private void SearchResultsListView_OnRefreshing(object sender, EventArgs e)
        {
            // Without a list argument, Search queries SearchHelper again and then re-filters by
            // the current text.
            Search(SearchBar.Text);

            // The spinner is cleared at once, because LoadInBackground shows its own loading
            // message.
            SearchResultsListView.IsRefreshing = false;
        }
        #endregion

        #region Dispose

        /// <summary>
        /// Without this call, the message subscriptions keep this view reachable and keep updating
        /// its list.
        /// </summary>
        public void Dispose()
        {
            MessagingCenter.Unsubscribe<CardModelAdapter>(this, "Save");
            MessagingCenter.Unsubscribe<CardModelAdapter>(this, "Delete");
        }

        #endregion
    }
}
