/*
 * Navigation page that wraps a DocumentActionsView and reuses the previous page's header title.
 * View casts the ContentView built by BuildPage's factory back to that type.
 */
using CyroTix.Mobile.Interface.UI;
using CyroTix.Mobile.UI.Controls.Document;
using CyroTix.Mobile.UI.Settings;
using static CyroTix.Mobile.UI.Settings.UiResource;
using Xamarin.Forms;

namespace CyroTix.Mobile.UI.Pages.DMS
{
    public class DocumentActionsPage : NavPage
    {
        public DocumentActionsPage(NavPage previousPage)
        {
            BuildPage(
                previousPage,
                () => new DocumentActionsView(this),
                previousPage.Header.Title);
        }

        public DocumentActionsView View => (DocumentActionsView) ContentView;

        public override string PageName => "Document Actions";
    }
}
