/*
 * Card view for one object-category record. It adds the record's change range and current record
 * to the rule context, builds footer buttons and menu entries through MobileRules, and wires the
 * search bar. Typing opens a card search page. A scanned QR code is searched in the background and
 * opens the card directly only when exactly one record is found whose first cell parses as a Guid.
 * Saving goes through SaveChangesSequence, and SimpleSave settles existing and history records.
 */
using System;
using System.Threading.Tasks;
using ZalroNor.Context;
using CyroTix.DefLib.Access.View;
using CyroTix.Framework.Logging;
using CyroTix.MultiLang;
using CyroTix.Mobile.Helper;
using CyroTix.Mobile.Helper.Permission;
using CyroTix.Mobile.Helper.UI;
using CyroTix.Mobile.Interface.UI;
using CyroTix.Mobile.Model;
using CyroTix.Mobile.Scripting;
using CyroTix.Mobile.UI.Controls.Navigation;
using CyroTix.Mobile.UI.Pages.Card.Carousel;
using CyroTix.Mobile.UI.Pages.Card.Model;
using CyroTix.Mobile.UI.Pages.Search;
using CyroTix.Mobile.UI.Settings;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;
using CyroTix.Toolkit.Consts;
using CyroTix.Toolkit.Serialization;
using CyroTix.Toolkit.Session;
using Xamarin.Forms;
using DisplayMessage = CyroTix.Mobile.UI.Settings.UiResource.DisplayMessage;

namespace CyroTix.Mobile.UI.Pages.Card
{
    public class CardObjCatView : CardViewAdapter
    {
        #region constructor

        public CardObjCatView(ObjCatModel cardStack, NavPage page, bool isReadOnlyMode = true)
            : base(page, cardStack, isReadOnlyMode)
        {
        }


        #endregion

        #region properties

        /// <summary>
        /// The cast holds because the only constructor takes an ObjCatModel as the inner model.
        /// </summary>
        public ObjCatModel Model => (ObjCatModel) InnerModel;

        #endregion

        #region new methods

        /// <summary>
        /// Base entries are added first, then ChangeRange and CurrentRecord; CardObjCatPage relies
        /// on this view for its whole rule context.
        /// </summary>
        public override void ExtendedRuleContext(IAppContext env)
        {
            base.ExtendedRuleContext(env);
            env.Add(InnerModel.ChangeRange, RuleArgNames.ChangeRange);
            env.Add(InnerModel.ModelRecord, RuleArgNames.CurrentRecord);
        }

        public override void CustomMenu()
        {
            MobileRules.CustomMenu(ContainerPage, objTableNo: this.Model.ObjCatTableNo);
        }

        #endregion

        /// <summary>
        /// The Documents button appears only with the global UseDms right. It is added before
        /// MobileRules.CustomButtons runs, so that call receives a list that already contains it.
        /// </summary>
        protected override void CreateFooterView()
        {
            var cp = ContainerPage;
            if (RightsSettings.GetRightSettings().CheckGlobalRight(GlobalRights.UseDms))
                StaticButtons.Add(new CustomButtonModel(LangHelper.T("803#Dokumente"), "CyroTix.Mobile.Resources.Documents-icon.png", DocumentTap));

            MobileRules.CustomButtons(cp, StaticButtons, "Card", objTableNo: this.Model.ObjCatTableNo);
        }

        protected override void SubscribeToSerachBarEvents()
        {
            var searchBar = ((NavPageWithSearchBar) ContainerPage).SearchBarHeader.SearchBar;

            // History records cannot create new cards: the add handler is not attached, and the
            // new-card icon is disabled.
            if (Model.ModelRecord.Type != StateTableType.History)
            {
                searchBar.AddButtonTapped += async (sender, args) => { await OnClickNewCard(sender); };
            }
            else
            {
                searchBar.NewCardIcon.IsEnabled = false;
            }

            searchBar.QrCodeTapped += async (sender, args) => {await QrcodeOnTapped(sender);};
            // Every TextChanged event opens a search page with the new text.
            searchBar.TextChanged += SearchBar_TextChanged;
            // The placeholder shows the name of the object-category table.
            searchBar.SearchPlaceholder = DefViewWorld.CreateDefViewWorld().Tables(Model.ObjCatTableNo).Name;
        }

        private async Task QrcodeOnTapped(object qrImage)
        {
            await AnimationHelper.AnimatePress(qrImage);
            // Without camera permission the method returns, and the scanner is never opened.
            if (!await PermissionManager.CheckPermission(PermissionType.Camera))
            {
                return;
            }
            var scanPage = new QrCodeScanPage();
            scanPage.OnScanResult += result =>
            {
                var id = result;
                // A null or empty scan result is ignored.
                if (string.IsNullOrEmpty(id)) return;
                var header = ((NavPageWithSearchBar) ContainerPage).SearchBarHeader;

                // Searches the header's object table with the scanned text as search term, capped
                // at CardSearchResultsCount results, with 100 as the fallback passed to
                // GetIntValueByKey.
                ContainerPage.LoadInBackground(() => SearchHelper.CardSearch(
                        header.ObjTable, default, default,
                        searchText: id, 
                        maxResults: ApplicationSettings.GetIntValueByKey("CardSearchResultsCount", 100)),
                    LangHelper.T("8728#Lade Suchseite..."),
                    searchResult =>
                    {
                         // Zero or several hits open the search page with the scanned text and
                         // those results preloaded; three hits for a code give a search page
                         // listing those three.
                         if (searchResult.RecordCount != 1)
                        {
                            ShowSearchPage(id, searchResult);
                            return;
                        }

                        // With one hit, the first cell of the first row must parse as a Guid to
                        // open that card directly; otherwise the search page opens as for several
                        // hits.
                        if (Guid.TryParse(searchResult.GetValue(rowIndex:0, columnIndex:0).ToString(), out var objId))
                        {
                            NavigationHelper.PreloadAndToCardDetails(ContainerPage, header.ObjTable, objId, true);
                            return;
                        }
                        else
                        {
                            ShowSearchPage(id, searchResult);
                            return;
                        }
                    });
            };
            await Navigation.PushModalAsync(scanPage, false);
        }

        /// <summary>
        /// Failures in the animation or the navigation are logged and shown as a warning alert, so
        /// they do not escape the async event handler.
        /// </summary>
        private async Task OnClickNewCard(object sender)
        {
            try
            {
                await AnimationHelper.AnimatePress(sender);
                NavigationHelper.PreloadAndToCardDetails(ContainerPage , ((NavPageWithSearchBar) ContainerPage).SearchBarHeader.ObjTable);
            }
            catch (Exception e)
            {
                LogWrapper.LogException(e, "Method: OnClickNewCard");
                AlertHelper.DisplayAlert(ContainerPage, DisplayMessage.AlertWarningTitle, DisplayMessage.CardSearchCreateNewCardObjFailed, null, DisplayMessage.AlertCancelText, null, null);
            }
        }

        private void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            ShowSearchPage(e.NewTextValue);
        }

        /// <summary>
        /// Opens a CardSearchPage for the header's object table with the singular name from the
        /// model key's definition and, for QR searches, the preloaded results.
        /// </summary>
        private void ShowSearchPage(string searchTerm, DataTableSurrogate searchedDataTableSurrogate = null)
        {
            var header = ((NavPageWithSearchBar) ContainerPage).SearchBarHeader;
            var searchPage = new CardSearchPage(ContainerPage, Model.Key.DefDb().Singular, header.ObjTable, searchTerm, searchedDataTableSurrogate:searchedDataTableSurrogate);
            
            NavigationHelper.ShowPage(ContainerPage, searchPage);
            // Clears the bar after navigating, through SetTextWithoutEvent, so the clearing is not
            // meant to pass through SearchBar_TextChanged and open another search page.
            header.SearchBar.SetTextWithoutEvent("");
        }

        /// <summary>
        /// async void because it is an event handler; the press animation completes before the save
        /// sequence starts.
        /// </summary>
        protected override async void SaveTap(object s, EventArgs e)
        {
            await AnimationHelper.AnimatePress(s);
            SaveChangesSequence();
        }

        protected override CarouselBase CreateCarouselPage()
        {
            // The carousel is built on the container page's previous page, not on the container
            // itself, using this view's model.
            return new CardObjCatCarouselPage((NavPage) ContainerPage.Previous, Model, false, true);
        }

        protected override bool SimpleSave(SaveChangesResultContainer saveChangesResultContainer)
        {
            // Existing records, and history records even when new, return true; the success alert
            // appears only when no result container was passed. New non-history records return
            // false.
            if (!IsNew || Model.ModelRecord.Type == StateTableType.History)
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
