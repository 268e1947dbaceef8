/*
 * Declares search operations that return tabular results as DataTableSurrogate, except
 * GlobalSearch, which wraps its table in GlobalSearchResult with a flag for more hits. Every
 * method takes a CallSource defaulting to Client, and the catalog, context, role and exact
 * searches cap hits with a count defaulting to 10.
 */
namespace CyroTix.Server.VfmApi.Lib
{
    using System.Collections.Generic;
    using CyroTix.Db.Connection.SqlWhereContexts;
    using CyroTix.Server.Network.Lib.Dispatcher;
    using CyroTix.Toolkit.Serialization;
    using CyroTix.Server.VfmApi.Lib.Model;

    public interface ISearchApi
    {
        DataTableSurrogate SearchCatalog(int tableWithCatalog, int catalogFId, string searchText, int numberOfResults = 10, CallSource callSource = CallSource.Client);

        DataTableSurrogate Search(SearchContext searchContext, string searchText, int numberOfResults = 10, Dictionary<SearchTableAndField, string> likeFilter = null, bool selectionmode = false, string langNoIfSelectionmode = "", CallSource callSource = CallSource.Client, bool useClientGroup = false);

        /// <summary>
        /// The two global searches have no default result count and take three flags selecting
        /// objects, catalogs and transes.
        /// </summary>
        DataTableSurrogate GlobalSearchMobile(string searchText, bool objects, bool catalogs, bool transes, int numberOfResults, CallSource callSource = CallSource.Client);

        GlobalSearchResult GlobalSearch(string searchText, bool objects, bool catalogs, bool transes, int numberOfResults, CallSource callSource = CallSource.Client, bool removeTailingEmptyColumns = true);

        DataTableSurrogate SearchRoles(string searchText, int numberOfResults = 10, string likeFilter = null, bool getDataTable = false, SearchContext searchContext = null, bool selectionmode = false, bool removeMatchColumn = true, CallSource callSource = CallSource.Client);

        /// <summary>
        /// Here the row count defaults to 100, and filtering uses a sequence of catalog row
        /// filters, each pairing a column name with search text.
        /// </summary>
        DataTableSurrogate CatalogData(SearchContext catContext, string searchText, IEnumerable<CatalogRowFilter> catRowFilter, string langNo = null, CallSource callSource = CallSource.Client, int numberOfRows = 100, bool forselection = false);

        DataTableSurrogate SearchExact(SearchContext searchContext, string searchText, int numberOfResults = 10, CallSource callSource = CallSource.Client);
    }
}
