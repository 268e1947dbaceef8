namespace CyroTix.Server.VfmApi.Lib
{
    using System.Collections.Generic;
    using System.Reflection;
    using CyroTix.Db.Connection.SqlWhereContexts;
    using CyroTix.Server.Network.Lib.Callable;
    using CyroTix.Server.Network.Lib.Dispatcher;
    using CyroTix.Toolkit.Serialization;
    using CyroTix.Server.VfmApi.Lib.Model;

    /// <summary>
    /// The client's proxy of <see cref="ISearchApi"/> (found by the call table as ISearchApi's MockUp): every member
    /// hands its name and its arguments, in parameter order, to the proxy and returns what the server gives back.
    /// </summary>
    public class SearchApiMockUp : ISearchApi
    {
        /// <summary>
        /// Set once here; every call goes through this one proxy.
        /// </summary>
        private IProxy _proxy;

        public SearchApiMockUp(IProxy proxy)
        {
            _proxy = proxy;
        }

        public DataTableSurrogate SearchCatalog(int tableWithCatalog, int catalogFId, string searchText, int numberOfResults = 10, CallSource callSource = CallSource.Client)
        {
            // The name sent is this method's own name, so renaming a member here changes which
            // server member is asked for. Overloads would send the same name.
            return (DataTableSurrogate)_proxy.FakeInvoke(MethodInfo.GetCurrentMethod().Name, new object[] { tableWithCatalog, catalogFId, searchText, numberOfResults, callSource });
        }

        public DataTableSurrogate Search(SearchContext searchContext, string searchText, int numberOfResults = 10, Dictionary<SearchTableAndField, string> likeFilter = null, bool selectionmode = false, string langNoIfSelectionmode = "", CallSource callSource = CallSource.Client, bool useClientGroup = false)
        {
            // likeFilter and the other optional arguments are sent as they are, including null.
            return (DataTableSurrogate)_proxy.FakeInvoke(MethodInfo.GetCurrentMethod().Name, new object[] { searchContext, searchText, numberOfResults, likeFilter, selectionmode, langNoIfSelectionmode, callSource, useClientGroup });
        }

        public DataTableSurrogate GlobalSearchMobile(string searchText, bool objects, bool catalogs, bool transes, int numberOfResults, CallSource callSource = CallSource.Client)
        {
            return (DataTableSurrogate)_proxy.FakeInvoke(MethodInfo.GetCurrentMethod().Name, new object[] { searchText, objects, catalogs, transes, numberOfResults, callSource });
        }

        public GlobalSearchResult GlobalSearch(string searchText, bool objects, bool catalogs, bool transes, int numberOfResults, CallSource callSource = CallSource.Client, bool removeTailingEmptyColumns = true)
        {
            return (GlobalSearchResult)_proxy.FakeInvoke(MethodInfo.GetCurrentMethod().Name, new object[] { searchText, objects, catalogs, transes, numberOfResults, callSource, removeTailingEmptyColumns });
        }

        public DataTableSurrogate SearchRoles(string searchText, int numberOfResults = 10, string likeFilter = null, bool getDataTable = false, SearchContext searchContext = null, bool selectionmode = false, bool removeMatchColumn = true, CallSource callSource = CallSource.Client)
        {
            // This array follows SearchRoles' own parameter order (searchText first, searchContext
            // fifth), not the order Search uses.
            return (DataTableSurrogate)_proxy.FakeInvoke(MethodInfo.GetCurrentMethod().Name, new object[] { searchText, numberOfResults, likeFilter, getDataTable, searchContext, selectionmode, removeMatchColumn, callSource });
        }

        public DataTableSurrogate CatalogData(SearchContext catContext, string searchText, IEnumerable<CatalogRowFilter> catRowFilter, string langNo = null, CallSource callSource = CallSource.Client, int numberOfRows = 100, bool forselection = false)
        {
            // catRowFilter goes as the enumerable it was given; it is not copied into a list here.
            return (DataTableSurrogate)_proxy.FakeInvoke(MethodInfo.GetCurrentMethod().Name, new object[] { catContext, searchText, catRowFilter, langNo, callSource, numberOfRows, forselection });
        }

        public DataTableSurrogate SearchExact(SearchContext searchContext, string searchText, int numberOfResults = 10, CallSource callSource = CallSource.Client)
        {
            return (DataTableSurrogate)_proxy.FakeInvoke(MethodInfo.GetCurrentMethod().Name, new object[] { searchContext, searchText, numberOfResults, callSource });
        }
    }
}
