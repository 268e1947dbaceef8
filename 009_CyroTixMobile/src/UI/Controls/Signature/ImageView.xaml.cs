/*
 * Shows one ImageSource in a content view and hosts that view in its own navigation page.
 * ImageViewPage passes BuildPage a factory that creates the ImageView with the page as its
 * container, and View casts the page's content back to ImageView.
 */
using System.Collections.Generic;
using CyroTix.Mobile.Interface.UI;
using CyroTix.Mobile.Model;
using CyroTix.Mobile.UI.Pages;
using CyroTix.Mobile.UI.Pages.Card.Interfaces;
using SignaturePad.Forms;
using Xamarin.Forms;

namespace CyroTix.Mobile.UI.Controls.Signature
{
    public partial class ImageView : ContentView, IContentView
    {
        public NavPage ContainerPage { get; set; }
        public List<CustomButtonModel> StaticButtons => null;
        public ImageView(NavPage containerPage, ImageSource source)
        {
            InitializeComponent();
            ContainerPage = containerPage;
            ImgContent.Source = source;
        }
    }

    public class ImageViewPage : NavPage, ICardSubPage
    {
        public ImageViewPage(NavPage previousPage, string title, ImageSource source)
        {
            this.BuildPage(previousPage, () => new ImageView(this,source), title);
            // The home button is turned off only after BuildPage has run, because the header is
            // set up by BuildPage.
            this.Header.IsHomeActive = false;
        }

        public ImageView View => (ImageView)this.ContentView;

        public override string PageName => "Image View Page";
    }
}
