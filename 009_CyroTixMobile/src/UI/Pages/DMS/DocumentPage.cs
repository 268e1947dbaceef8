/*
 * Navigation page for documents that passes crGuid and key straight to a new DocumentsView and
 * keeps the previous page's header title.
 */
using System;
using CyroTix.Mobile.Interface.UI;
using CyroTix.Mobile.UI.Pages.Card;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;

namespace CyroTix.Mobile.UI.Pages.DMS
{
    public class DocumentPage : NavPage
    {
        public DocumentPage(NavPage previousPage, Guid? crGuid, StateTableKey key)
        {
            BuildPage(
                previousPage,
                () => new DocumentsView(crGuid, key, this),
                previousPage.Header.Title);
        }

        public DocumentsView View => (DocumentsView) ContentView;

        public override string PageName => "DMS";
    }
}
