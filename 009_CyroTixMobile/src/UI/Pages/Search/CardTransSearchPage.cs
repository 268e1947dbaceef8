using System.Collections.Generic;
using CyroTix.Mobile.Model.ViewModel;
using CyroTix.Mobile.UI.Pages.Card.Model;
using Xamarin.Forms;

namespace CyroTix.Mobile.UI.Pages.Search
{
    /// <summary>
    /// This page lists all found transactions and can search those by text. It's
    /// shown if multiple results for "trans search" have been found and none of
    /// them could be determined to be the one.
    /// </summary>
    public sealed class CardTransSearchPage : NavPage
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public CardTransSearchPage(NavPage previousPage, string title, string searchQuery,
            TransModel model, List<CardTransSearchResultViewModel> searchResultViewModels)
        {
            // The view is created through a factory so it is built only when BuildPage asks for
            // it, and it receives this page as its container for navigation and alerts.
            BuildPage(previousPage, 
                () => new CardTransSearchView(model, searchQuery, this, searchResultViewModels), title);
        }

        public override string PageName => "Card trans search";
    }
}
