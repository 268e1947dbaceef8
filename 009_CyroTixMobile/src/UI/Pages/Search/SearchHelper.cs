/*
 * Wraps the remote search and record APIs reached through CallableFactory.Call for the search
 * pages. Catalog and card searches replace a null service result with an empty DataTableSurrogate,
 * so their callers never receive null. For trans tables, card search can narrow results by parent
 * table number and parent key. The trans and UTrans searches turn each child record into a result
 * view model, and only trans results carry a position.
 */
using System;
using System.Collections.Generic;
using CyroTix.Db.Connection.SqlWhereContexts;
using CyroTix.Mobile.Model.ViewModel;
using CyroTix.Mobile.UI.Pages.Card.Model;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.VfmApi.Lib;
using CyroTix.Server.VfmApi.Lib.Model;
using CyroTix.Toolkit.Serialization;

namespace CyroTix.Mobile.UI.Pages.Search
{
    public static class SearchHelper
    {
        public static DataTableSurrogate CatalogSearch(int tableNo, int catalogFId, string searchText, int maxResults)
        {
            return CallableFactory
                .Call<ISearchApi>()
                .SearchCatalog(tableNo, catalogFId, searchText, maxResults)
                ?? new DataTableSurrogate();
        }
        public static DataTableSurrogate CardSearch(int tableNo, int? parentTblNo, Guid? parentKey, string searchText, int maxResults)
        {
            // The filter dictionary stays null unless the table is a trans table and at least one
            // parent value is given, and Search then receives null.
            Dictionary<SearchTableAndField, string> searchFields = null;
            if (DefUtils.IsTrans(tableNo, false))
            {
                if (parentTblNo != null)
                {
                    // With parentTblNo 12, field 4 of the searched table must equal "12".
                    searchFields =
                        new Dictionary<SearchTableAndField, string>
                    {
                        [new SearchTableAndField(tableNo, 4)] = parentTblNo.Value.ToString()
                    };
                }
                if (parentKey != null)
                {
                    // The ?? keeps an existing field-4 entry, so giving both parent values
                    // produces two filters, field 4 and field 1, and the second does not replace
                    // the first.
                    searchFields = searchFields ?? new Dictionary<SearchTableAndField, string>();
                    searchFields[new SearchTableAndField(tableNo, 1)] = parentKey.Value.ToString();
                }
            }
            return CallableFactory
                .Call<ISearchApi>()
                .Search(new SearchContext(tableNo), searchText, maxResults, searchFields, false, "")
                ?? new DataTableSurrogate();
        }

        public static List<CardTransSearchResultViewModel> TransSearch(TransModel model)
        {
            var result = new List<CardTransSearchResultViewModel>();
            // TransTableNo.Value throws InvalidOperationException when it is null, and
            // ParentRecord must be a StateTableReader or the cast throws.
            foreach (var reader in CallableFactory
                .Call<IRecordApi>()
                .GetTransChildren(
                    model.TransTableNo.Value,
                    ((StateTableReader)model.ParentRecord).Key,
                    null,
                    null))
            {
                // Fetches each child's position with a separate remote call, so N children cost
                // N+1 calls. Adding one turns a returned 0 into 1.
                var childViewModel = new CardTransSearchResultViewModel(
                    reader,
                    CallableFactory
                        .Call<IRecordApi>()
                        .GetTransChildPosition(
                            ((StateTableReader)reader).Key,
                            ((StateTableReader)model.ParentRecord).Key)
                        + 1);
                result.Add(childViewModel);
            }
            return result;
        }
        /// <summary>
        /// Queries children by the inner record's table number together with the OTransRecord key's
        /// table number and unique id, and computes no positions.
        /// </summary>
        internal static List<CardUTransSearchResultViewModel> UTransSearch(UTransModel model)
        {
            var result = new List<CardUTransSearchResultViewModel>();

            // add search of child elements
            foreach (var reader in CallableFactory
                .Call<IRecordApi>()
                .GetUTransChildren(
                    model.InnerRecord.Key.DefDbTableNo,
                    ((StateTableReader)(model.OTransRecord)).Key.DefDbTableNo,
                    ((StateTableReader)(model.OTransRecord)).Key.UniqueId,
                    null))
            {
                var childViewModel = new CardUTransSearchResultViewModel(
                    reader);
                result.Add(childViewModel);
            }
            return result;
        }
    }
}
