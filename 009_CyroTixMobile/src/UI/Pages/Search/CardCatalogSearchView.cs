/*
 * Runs card searches limited to the catalog behind one field of a source record. Typed queries and
 * QR-code scans both go through SearchHelper.CatalogSearch. Each call passes the source table
 * number, the field id, the text and a configurable result cap. Header labels come from the
 * catalog's first two catalog fields. Once results show, the first exact card-name match is
 * selected, or else the first name containing the text. A ManualResetEvent holds searches back
 * until the constructor has stored the record and field id.
 */
using CyroTix.Mobile.Helper.Permission;
using CyroTix.Mobile.Helper.UI;
using CyroTix.Mobile.Model.ViewModel;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Toolkit.Serialization;
using CyroTix.Toolkit.Util;
using System;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CyroTix.Mobile.Helper;
using CyroTix.DefLib.Access.View;
using Xamarin.Forms;
using CyroTix.MultiLang;
using CyroTix.Mobile.Helper.Extensions;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;

// ReSharper disable MethodSupportsCancellation

namespace CyroTix.Mobile.UI.Pages.Search
{
    public class CardCatalogSearchView : CardSearchView
    {
        private readonly IRecord _record;
        private readonly int _fId;

        /// <summary>
        /// Read again on every access, with 100 passed as the default value.
        /// </summary>
        private static int ItemsShownCount => ApplicationSettings.GetIntValueByKey("CardSearchResultsCount", 100);

        /// <summary>
        /// Starts unset and is only ever set, at the end of the constructor, so every search after
        /// that passes straight through.
        /// </summary>
        private readonly ManualResetEvent _recordSet = new ManualResetEvent(false);
        

        /// <summary>
        /// The base view receives the catalog's table number, so TableNo means the catalog table.
        /// The source table stays reachable through _record.
        /// </summary>
        public CardCatalogSearchView(IRecord sourceRecord, int fId, NavPage containerPage) : base(
            DefUtils.Field(sourceRecord.Key.DefDbTableNo, fId).Catalog.TableNo, "*", containerPage)
        {
            _fId = fId;

            _record = sourceRecord;

            _recordSet.Set();
        }

        /// <summary>
        /// Blocks until the constructor has assigned _record and _fId.
        /// </summary>
        protected override DataTableSurrogate GetSearchResult(string searchText)
        {
            _recordSet.WaitOne();

            return SearchHelper.CatalogSearch(_record.Key.DefDbTableNo, _fId, searchText, ItemsShownCount);
        }

        protected override void SetHeaderText(string searchText)
        {
            // Falls back to fixed labels when there are too few catalog fields. For example, with
            // one field, Header1 gets its name and Header2 gets "Card Name".
            var fields = DefViewWorld.CreateDefViewWorld().Tables(TableNo).CatalogView.CatalogFields.ToList();
            Header1.Text = fields.Count > 0 ? fields[0]?.Name : "Card Id";
            Header2.Text = fields.Count > 1 ? fields[1]?.Name : "Card Name";

            // OfType drops any list items that are not CardSearchResultCell.
            var cells = (SearchResultsListView.ItemsSource.OfType<CardSearchResultCell>()).ToList();

            // With an empty list, no row is selected.
            if (cells?.Count == 0) return;

            // The exact match wins even if it is not first. For "AB" against the rows "ABC" then
            // "AB", the row "AB" is chosen.
            var whole = cells.FirstOrDefault(x => x.CardName == searchText);
            if (whole != null)
            {
                SearchResultsListView.SelectedItem = whole;
                return;
            }
            var contains = cells.FirstOrDefault(x => x.CardName.Contains(searchText));
            if (contains != null)
            {
                SearchResultsListView.SelectedItem = contains;
            }
        }

        protected override async Task QrcodeOnTapped(object qrImage)
        {
            await AnimationHelper.AnimatePress(qrImage);

            // Without camera permission, the method returns before any scan page is shown.
            if (!await PermissionManager.CheckPermission(PermissionType.Camera)) return;

            var scanPage = new QrCodeScanPage();
            // The handler is attached before the page is pushed. A null or empty scan is ignored.
            // Otherwise the scanned text becomes the query: it runs in the background behind a
            // loading message, then the results and the search-bar text are updated.
            scanPage.OnScanResult += result =>
            {
                var id = result;
                if (string.IsNullOrEmpty(id)) return;

                ContainerPage.LoadInBackground(() => SearchHelper.CatalogSearch(_record.Key.DefDbTableNo, _fId, id, ItemsShownCount), LangHelper.T("8728#Lade Suchseite..."), searchResult =>
                {
                    Search(id, searchResult);
                    _searchBar.SetTextWithoutEvent(id);
                });
            };

            await Navigation.PushModalAsync(scanPage, false);
        }
    }
}
