/*
 * Navigation page that hosts a SignatureView, created through a factory passed to BuildPage, under
 * a caller-supplied title, with the header's home button turned off.
 */
using CyroTix.MultiLang;
using CyroTix.Mobile.UI.Pages;
using CyroTix.Mobile.UI.Pages.Card.Interfaces;

namespace CyroTix.Mobile.UI.Controls.Signature
{
    public class SignaturePage : NavPage, ICardSubPage
    {
        public SignaturePage(NavPage previousPage, string title)
        {
            BuildPage(previousPage, () => new SignatureView(this), title);
            Header.IsHomeActive = false;
        }

        /// <summary>
        /// Casts ContentView, which throws InvalidCastException if it holds anything other than a
        /// SignatureView.
        /// </summary>
        public SignatureView View => (SignatureView)ContentView;

        public override string PageName => "Signature";
    }
}
