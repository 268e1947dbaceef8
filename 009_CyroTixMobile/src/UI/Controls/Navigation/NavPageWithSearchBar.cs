/*
 * Page base class whose header is a TitleAndSearchHeader for a given table number, created once by
 * CreateHeader and reused afterwards.
 */
using CyroTix.Mobile.Dependency;
using CyroTix.Mobile.UI.Pages;
using CyroTix.Mobile.UI.Pages.Search;
using System;
using Xamarin.Forms;

namespace CyroTix.Mobile.UI.Controls.Navigation
{
    public abstract class NavPageWithSearchBar : NavPage
    {
        private readonly int _searchObjTable;
        private TitleAndSearchHeader _searchBarHeader;

        public NavPageWithSearchBar(NavPage previousPage, int objTableNo)
        {
            _searchObjTable = objTableNo;
        }

        protected override void BuildPage(NavPage previousPage, Func<View> builtView, string title = null)
        {
            base.BuildPage(previousPage, builtView, title);

            // Relies on CreateHeader having run during base.BuildPage; the table number is written
            // to the header again here.
            _searchBarHeader.ObjTable = _searchObjTable;
        }

        public override INavPageHeader CreateHeader()
        {
            // Repeated calls return the same header instance.
            var searchBarHeader = _searchBarHeader ?? new TitleAndSearchHeader(this, _searchObjTable);
            _searchBarHeader = searchBarHeader;
            return searchBarHeader;
        }

        public TitleAndSearchHeader SearchBarHeader => _searchBarHeader;
    }
}
