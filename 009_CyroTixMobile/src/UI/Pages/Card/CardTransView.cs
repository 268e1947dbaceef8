/*
 * Card view for a transaction record tied to an object category. It adds change range and current
 * record to the rule context and passes the table numbers to MobileRules for menu and buttons. The
 * add button creates a new transaction in the background and opens it, typing opens a transaction
 * search page, and a scanned QR code filters a background transaction search and opens the single
 * match. SimpleSave settles only existing records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalroNor.Context;
using CyroTix.Framework.Logging;
using CyroTix.MultiLang;
using CyroTix.Mobile.Helper.Permission;
using CyroTix.Mobile.Helper.UI;
using CyroTix.Mobile.Interface.UI;
using CyroTix.Mobile.Model;
using CyroTix.Mobile.Model.ViewModel;
using CyroTix.Mobile.Scripting;
using CyroTix.Mobile.UI.Controls.Navigation;
using CyroTix.Mobile.UI.Pages.Card.Carousel;
using CyroTix.Mobile.UI.Pages.Card.Interfaces;
using CyroTix.Mobile.UI.Pages.Card.Model;
using CyroTix.Mobile.UI.Pages.Search;
using CyroTix.Mobile.UI.Settings;
using CyroTix.DefLib.Access.View;
using CyroTix.Toolkit.Consts;
using CyroTix.Toolkit.Session;
using Xamarin.Forms;
using DisplayMessage = CyroTix.Mobile.UI.Settings.UiResource.DisplayMessage;

namespace CyroTix.Mobile.UI.Pages.Card
{
    public class CardTransView : CardViewAdapter
    {
        #region constructor

        public CardTransView(TransModel transModel, NavPage page, bool isReadOnlyMode = true)
            : base(page, transModel, isReadOnlyMode)
        {
        }

        #endregion

        #region properties

        public TransModel Model => (TransModel) InnerModel;

        #endregion

        #region EventHandler

        /// <summary>
        /// async void event handler; it returns before animating when the model disables adding.
        /// </summary>
        public async void TransAddTap(object s, EventArgs e)
        {
            if (!Model.IsEnabledAddButton) return;

            await AnimationHelper.AnimatePress(s);
            // Model.New runs in the background behind a message naming the singular, and the new
            // TransModel opens in a fresh CardTransPage, editable by default.
            ContainerPage.LoadInBackground(Model.New,
                LangHelper.T("8919#Neuer \"{0}\" wird hinzugefügt", Model.Key.DefDb().Singular),
                newTrans =>
                {
                    NavigationHelper.ShowPage(ContainerPage, () => new CardTransPage(ContainerPage, newTrans));
                });
        }

        #endregion

        /// <summary>
        /// Base entries are added first; CardTransPage relies on this view for its whole rule
        /// context.
        /// </summary>
        public override void ExtendedRuleContext(IAppContext env)
        {
            base.ExtendedRuleContext(env);
            env.Add(InnerModel.ChangeRange, RuleArgNames.ChangeRange);
            env.Add(InnerModel.ModelRecord, RuleArgNames.CurrentRecord);
        }

        public override void CustomMenu()
        {
            // transTblNo here is Model.TableNo, while CreateFooterView passes Model.TransTableNo.
            MobileRules.CustomMenu(ContainerPage, objTableNo: Model.ObjCatTableNo, transTblNo: Model.TableNo);
        }

        protected override async void SaveTap(object s, EventArgs e)
        {
            await AnimationHelper.AnimatePress(s);
            SaveChangesSequence();
        }

        protected override void CreateFooterView()
        {
            var cp = ContainerPage;
            if (RightsSettings.GetRightSettings().CheckGlobalRight(GlobalRights.UseDms))
                StaticButtons.Add(new CustomButtonModel(LangHelper.T("803#Dokumente"), "CyroTix.Mobile.Resources.Documents-icon.png", DocumentTap));

            // Passes the container's PageName, which is "Card" for CardTransPage.
            MobileRules.CustomButtons(cp, StaticButtons, cp.PageName, objTableNo: Model.ObjCatTableNo, transTblNo: Model.TransTableNo);
        }

        protected override void SubscribeToSerachBarEvents()
        {
            var searchBar = ((NavPageWithSearchBar) ContainerPage).SearchBarHeader.SearchBar;
            // The add handler is attached for every record type; TransAddTap checks
            // IsEnabledAddButton on each tap.
            searchBar.AddButtonTapped += TransAddTap;
            searchBar.QrCodeTapped += async (sender, args) => {await QrcodeOnTapped(sender);};
            searchBar.TextChanged += SearchBarOnTextChanged;
            // The placeholder is set only when a transaction table number exists.
            if (Model.TransTableNo.HasValue)
                searchBar.SearchPlaceholder =DefViewWorld.CreateDefViewWorld().Tables(Model.TransTableNo.Value).Name;
        }

        private async System.Threading.Tasks.Task QrcodeOnTapped(object qrImage)
        {
            // The try covers the animation, the permission check and the modal push; the scan
            // callback runs later, outside it.
            try
            {
                await AnimationHelper.AnimatePress(qrImage);
                // Without a transaction table number the scanner is not opened.
                if (!Model.TransTableNo.HasValue) return;
                if (!await PermissionManager.CheckPermission(PermissionType.Camera))
                {
                    return;
                }

                var scanPage = new QrCodeScanPage();
                scanPage.OnScanResult += result =>
                {
                    var id = result;
                    if (string.IsNullOrEmpty(id)) return;

                    // TransSearch receives only the model, not the scanned text; matching against
                    // the text happens afterwards.
                    ContainerPage.LoadInBackground( () =>  SearchHelper.TransSearch(Model), LangHelper.T("1853#Suche"),
                        searchResult =>
                        {
                            var searchResults = searchResult.Where(t => t.Contains(id)).ToList();
                           
                            // Any count other than one opens the search page with the full,
                            // unfiltered results and the scanned text as term, so five results of
                            // which two match show all five.
                            if (searchResults.Count != 1)
                            {
                                ShowSearchPage(id, searchResult);
                                return;
                            }
                            // The single match is cast to TransModel and opened editable.
                            var cardTransPage = new CardTransPage(ContainerPage, (TransModel) searchResults.First(), false);
                            NavigationHelper.ShowPage(ContainerPage, cardTransPage);
                        });
                };
                await Navigation.PushModalAsync(scanPage, false);
            }
            catch (Exception e)
            {
                LogWrapper.LogException(e, "Method: QrcodeOnTapped");
                var page = ContainerPage;
                // The container page may be gone by the time of the failure, and then no alert is
                // shown.
                if (page == null) return;
                AlertHelper.DisplayAlert(page, DisplayMessage.AlertWarningTitle, DisplayMessage.CardSearchQrCodeSearchFailed, null, DisplayMessage.AlertCancelText, null, null);
            }
        }

        private void SearchBarOnTextChanged(object sender, TextChangedEventArgs textChangedEventArgs)
        {
            ShowSearchPage(textChangedEventArgs.NewTextValue);
        }

        /// <summary>
        /// Builds a CardTransSearchPage for this model, with preloaded results only when a QR
        /// search passes them in, then clears the search bar text.
        /// </summary>
        private void ShowSearchPage(string searchTerm, List<CardTransSearchResultViewModel> searchResultViewModels = null)
        {
            var searchPage = new CardTransSearchPage(
                ContainerPage,
                (string) Model.Key.DefDb().Singular,
                searchTerm,
                model: Model,
                searchResultViewModels: searchResultViewModels);

            NavigationHelper.ShowPage(ContainerPage, searchPage);
            ((NavPageWithSearchBar) ContainerPage).SearchBarHeader.SearchBar.SetTextWithoutEvent("");
        }

        protected override CarouselBase CreateCarouselPage()
        {
            return new CardTransCarouselPage((NavPage) ContainerPage.Previous, Model, false, true);
        }

        /// <summary>
        /// Unlike CardObjCatView, history records get no exception: every new record returns false,
        /// and existing ones return true, with the success alert only when no result container was
        /// passed.
        /// </summary>
        protected override bool SimpleSave(SaveChangesResultContainer saveChangesResultContainer)
        {
            if (!IsNew)
            {
                if (saveChangesResultContainer == null)
                {
                    ContainerPage.ShowAlert(LangHelper.T("8853#Ihre Änderungen an {0} sind erfolgreich gespeichert.", Model.CardName));
                }
                return true;
            }
            return false;
        }
    }
}
