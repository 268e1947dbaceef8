/*
 * Hosts a plain CardSearchView over one table in a titled page. One constructor starts an empty
 * search. The other starts from a query and, optionally, results that were already fetched. Both
 * build the view lazily through BuildPage.
 */
using System;
using CyroTix.Mobile.Helper;
using CyroTix.Toolkit.Serialization;
using Xamarin.Forms;

namespace CyroTix.Mobile.UI.Pages.Search
{
    public class CardSearchPage : NavPage
    {
        public const string CardSearchPageName = "CardSearch";
        public CardSearchPage(NavPage previousPage, string title, int tableNo,
            int? parenTableNo = null, Guid? parentKey = null)
        {
            BuildPage(previousPage, () => new CardSearchView(tableNo, this), title);
        }

        public CardSearchPage(NavPage previousPage, string title, int tableNo, string searchQuery, int? parenTableNo = null, Guid? parentKey = null,
            DataTableSurrogate searchedDataTableSurrogate = null)
        {
            // A non-null searchedDataTableSurrogate lets the view show these results for
            // searchQuery.
            BuildPage(previousPage, () => new CardSearchView(tableNo, searchQuery, this, searchedDataTableSurrogate), title);
        }


        public CardSearchView View => ContentView as CardSearchView;
        public override string PageName => CardSearchPageName;
    }
}
