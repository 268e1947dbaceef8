/*
 * Hosts a HybridWebView in a navigation page. The constructor gives BuildPage a factory that
 * creates the BrowserView and keeps it in a field, so View and NavigateTo can reach that same
 * instance.
 */
using CyroTix.Mobile.Interface.UI;
using CyroTix.Mobile.UI.Controls;
using CyroTix.Mobile.UI.Pages.Card;
using CyroTix.Mobile.UI.Pages.Card.Model;
using CyroTix.MultiLang;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using Xamarin.Forms;

namespace CyroTix.Mobile.UI.Pages.Browser
{
    public class BrowserPage : NavPage
    {
        private BrowserView _webView;

        public BrowserPage(
            NavPage previousPage)
        {
            BuildPage(
                previousPage,
                () =>
                {
                    _webView = new BrowserView(this);
                    return _webView;
                },
                null);
        }

        public BrowserView View => _webView;

        /// <summary>
        /// Loads a page by setting the web view's Source. This relies on the factory having run,
        /// because _webView is null until it does.
        /// </summary>
        public void NavigateTo (string url)
        {
            _webView.Browser.Source = url;
        }

        public override string PageName => "Browser";
    }
}
