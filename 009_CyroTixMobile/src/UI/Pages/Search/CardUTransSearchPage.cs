using System.Collections.Generic;
using CyroTix.Mobile.Model.ViewModel;
using CyroTix.Mobile.UI.Pages.Card.Model;
using Xamarin.Forms;

namespace CyroTix.Mobile.UI.Pages.Search
{
    /// <summary>
    /// This page lists all found unikum-transactions and can search those by text.
    /// </summary>
    public sealed class CardUTransSearchPage : NavPage
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public CardUTransSearchPage(NavPage previousPage, string title, string searchQuery,
            UTransModel model, List<CardUTransSearchResultViewModel> searchResultViewModels)
        {
            // The UTrans view is built on demand with this page as its container, the same way as
            // the transaction search page.
            BuildPage(previousPage, () => new CardUTransSearchView(model, searchQuery, this, searchResultViewModels), title);
        }

        /// <inheritdoc />
        public override string PageName => "Card utrans search";
    }
}
