/*
 * Builds the browser content for BrowserPage. The constructor records the page, sets its header
 * title and background, and then makes a HybridWebView the whole content. It also registers a
 * callback that shows data received from the web view in an alert on the container page.
 */
using System.Collections.Generic;
using CyroTix.Mobile.Interface.UI;
using CyroTix.Mobile.Model;
using CyroTix.Mobile.UI.Controls;
using CyroTix.Mobile.UI.Pages.Card;
using CyroTix.Mobile.UI.Settings;
using CyroTix.MultiLang;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using Xamarin.Forms;

namespace CyroTix.Mobile.UI.Pages.Browser
{
    public class BrowserView : ContentView, IContentView
    {
        public BrowserView(
            BrowserPage page)
        {
            ContainerPage = page;
            page.Header.Title = "Browser";

            BackgroundColor = UiConst.LoginBackgroundColor;
            CreateContent();
        }

        public NavPage ContainerPage { get; set; }

        public HybridWebView Browser { get; private set; }

        /// <summary>
        /// Returns a new empty list on every read, so the page gets no static buttons.
        /// </summary>
        public List<CustomButtonModel> StaticButtons => new List<CustomButtonModel>();

        private void CreateContent()
        {
            Browser = new HybridWebView();

            Content = Browser;

            Browser.RegisterAction(data => { ((Page)ContainerPage).DisplayAlert("Alert", "Hello " + data, "OK"); });
        }
    }
}
