/*
 * A card sub-page hosts a SymbolsView. BuildPage receives a factory creating the view for this
 * page, and View casts ContentView back.
 */
using CyroTix.Mobile.UI.Controls.Symbol;
using CyroTix.Mobile.UI.Pages.Card.Interfaces;
using Xamarin.Forms;

namespace CyroTix.Mobile.UI.Pages.Symbols
{
    public class SymbolsPage : NavPage, ICardSubPage
    {
        public override string PageName => "Symbols";

        public SymbolsPage(NavPage previousPage, string title)
        {
            BuildPage(previousPage, () => new SymbolsView(this), title);
        }

        public SymbolsView View => (SymbolsView)ContentView;
    }
}
