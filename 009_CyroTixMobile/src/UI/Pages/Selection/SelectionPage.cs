/*
 * Hosts a SelectionView for one selection id in a NavPage. The two-argument constructor first
 * builds the page with an empty title. It then sets the header to the selection name fetched from
 * the server.
 */
using System;
using CyroTix.Server.Network.Lib;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Selection.Common.Server;
using Xamarin.Forms;

namespace CyroTix.Mobile.UI.Pages.Selection
{
    public class SelectionPage : NavPage
    {
        public SelectionPage(NavPage previousPage, Guid selectionId, String title) 
        {
            this.BuildPage(previousPage, () => new SelectionView(this, selectionId), title);
        }

        public SelectionPage(NavPage previousPage, Guid selectionId):this(previousPage, selectionId, "")
        {
            this.Header.Title = CallableFactory.Call<ISelectionApi>().GetSelectionName(selectionId);
        }

        public override string PageName => "Selection";
    }
}
