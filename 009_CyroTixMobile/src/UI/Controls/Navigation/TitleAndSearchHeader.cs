/*
 * Extends the title header grid with a second row holding a search bar that spans every title
 * column, and keeps a table number for the search.
 */
using CyroTix.Mobile.UI.Pages;
using CyroTix.Mobile.UI.Pages.Search;
using Xamarin.Forms;
using SearchBar = CyroTix.Mobile.UI.Pages.Search.SearchBar;

namespace CyroTix.Mobile.UI.Controls.Navigation
{
    public class TitleAndSearchHeader : TitleHeader
    {
        private SearchBar _searchBar;

        private TitleAndSearchHeader(NavPage containerPage)
            : base(containerPage)
        {
            //create a new row for the search bar below the standard title
            RowDefinitions.Add(new RowDefinition
            {
                Height = GridLength.Auto,
            });

            _searchBar = new SearchBar
            {
                Margin = new Thickness(0, 0, 0, 1),
            };

            SetRow(_searchBar, 1);
            SetColumn(_searchBar, 0);
            // Spans all four title columns; the extra row also doubles the height reported through
            // INavPageHeader, from 50 to 100.
            SetColumnSpan(_searchBar, ColumnDefinitions.Count);
            Children.Add(_searchBar);
        }

        public TitleAndSearchHeader(NavPage containerPage, int objTableNumber)
            : this(containerPage)
        {
            ObjTable = objTableNumber;
        }

        public int ObjTable { get; set; }

        public SearchBar SearchBar => _searchBar;
    }
}
