using System;
using System.Collections.Generic;
using ZalroNor.APIDefinition.Attribute;
using ZalroNor.Context;
using CyroTix.BrickSDK1.Attr;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;

namespace CyroTix.Process.Lib.Api
{
    public interface IAppNavApiScripting
    {
        /// <summary>
        /// shows a selection
        /// </summary>
        /// <param name="env">The AppContext</param>
        /// <param name="selectionId">the selection id</param>
        /// <param name="showAsRoot">show the page as new root of the navigation stack</param>
        /// <returns>returns true if the selection could be shown, false otherwise</returns>
        [BrickDefinition(Categories = new[] { "Mobile.Navigation" }, Scope = BrickScope.Gui, Side = WebExecutionSide.Both)]
        [ApiFunction(DisplayName = "ShowSelection", Description = "shows a selection fro the given id", DescriptionDe = "Zeigt die Auswahl der angegebenen Id an.")]
        bool ShowSelection(IAppContext env,
                          [ArgInfo("selectionId", "the selection id", "Die Selektions Id", "SelectionApi_SelectionPicker")]
                          Guid selectionId,
            [ArgInfo("showAsRoot", "show the page as root if true, pushes the page if false", "Die Seite als neue Startseite der History anzeigen", IsOptional = true)]
                          bool showAsRoot);

        /// <summary>
        /// shows a table search
        /// </summary>
        /// <param name="env">The AppContext</param>
        /// <param name="tableNo">table number to search in</param>
        /// <param name="initSearchValue">value to search</param>
        /// <param name="showAsRoot">show the page as new root of the navigation stack</param>
        /// <param name="parentTableNo">optional param. In case of a trans, the parent table no</param>
        /// <param name="parentKey">optional param. In case of a trans, the parent unique id</param>
        /// <returns>returns true if the search could be shown, false otherwise</returns>
        [BrickDefinition(Categories = new[] { "Mobile.Navigation"  }, Scope = BrickScope.Gui, Side = WebExecutionSide.Both)]
        [ApiFunction(DisplayName = "ShowTableSearch", Description = "shows the search page", DescriptionDe = "Zeigt die Suche Seite an.")]
        bool ShowTableSearch(IAppContext env,
                          [ArgInfo("defno", "DefFileNo", "DefFileNo des Objekts oder Katalogs zum Erstellen", "VFMAPI_SelectTblNo")]
                          int tableNo, String initSearchValue,
            [ArgInfo("showAsRoot", "show the page as root if true, pushes the page if false", "Die Seite als neue Startseite der History anzeigen", IsOptional = true)]
                          bool showAsRoot,
            [ArgInfo("parentTblNo", "the parent table no (if tableNo is a trans or utrans)", "Die Eltern Tabelle falls es sich um eine Trans/UTrans handelt", IsOptional = true)]
                          int?parentTableNo,
            [ArgInfo("parentUniqueId", "the parent id that should be searched", "Die unique id des Eltern datensatzes", IsOptional = true)]
                          Guid? parentKey);

        /// <summary>
        /// shows a card
        /// </summary>
        /// <param name="env">The AppContext</param>
        /// <param name="defno">the def file number to show</param>
        /// <param name="fId">fid of search field</param>
        /// <param name="search">search string</param>
        /// <param name="showAsRoot">show the page as new root of the navigation stack</param>
        /// <returns>returns true if the card could be shown, false otherwise</returns>
        [BrickDefinition(Categories = new[] { "Mobile.Navigation"  }, Scope = BrickScope.Gui, Side = WebExecutionSide.Both)]
        [ApiFunction(DisplayName = "ShowCard", Description = "shows the card page", DescriptionDe = "Zeigt die Karten Seite an.")]
        bool ShowCard(IAppContext env, 
            [ArgInfo("defno", "DefFileNo of card to navigate to", "DefFileNo für die eine Karte geöffnet werden soll.", "VFMAPI_SelectTblNo")]
            int defno,
            [ArgInfo("fid", "FId of the field to search in. If not supplied, the default key field will be used.", "Feld, in dem der Suchwert gesucht werden soll.", "VFMAPI_SelectFId")]
            int fId,
            string search,
            [ArgInfo("showAsRoot", "show the page as root if true, pushes the page if false", "Die Seite als neue Startseite der History anzeigen", IsOptional = true)]
            bool showAsRoot);

        /// <summary>
        /// shows a record
        /// </summary>
        [BrickDefinition(Categories = new[] { "Mobile.Navigation"  }, Scope = BrickScope.Gui)]
        [ApiFunction(DisplayName = "ShowRecord", Description = "Shows the given record in an existing or new card.", DescriptionDe = "Öffnet eine Karte mit dem angegebenen Datensatz.", ReturnDescription = "True, if card could be opened.", ReturnDescriptionDe = "True, wenn die Karte angezeigt werden konnte.")]
        bool ShowRecord(IAppContext env,
            IRecord record,
            [ArgInfo("showAsRoot", "show this page as root of the navigiation stack (old stack will be replaced)", "Als Startseite anzeigen, alter Navigationsstapel wird ersetzt", IsOptional = true)]
            bool showAsRoot,
            [ArgInfo("showReadOnly", "should the record be shown in readonly mode", "Soll der Datensatz als ReadOnly angezeigt werden", IsOptional = true)]
            bool showReadOnly,
            [ArgInfo("showInCarouselMode", "show the page in carousel mode", "Soll der im Carousel Modus angezeigt werden", IsOptional = true)]
            bool carouselMode,
            [ArgInfo("setCardContentChanged", "call SetCardContentChanged for the card that is shown", "Ruft SetCardContentChangeg für die anzuzeigende Karte auf", IsOptional = true)]
            [DefaultContextSource(typeof(bool), false)]
            bool setCardContentChanged
            );

        /// <summary>
        /// shows a new record for the given object/catalog
        /// </summary>
        [BrickDefinition(Categories = new[] { "Mobile.Navigation"  }, Scope = BrickScope.Gui)]
        [ApiFunction(DisplayName = "ShowNewRecord", Description = "Creates a new record for the givent able and shows it in a card.", DescriptionDe = "Erstellt einen neuen Datensatz und zeigt ihn in einer Karte an.", ReturnDescription = "True, if card could be opened.", ReturnDescriptionDe = "True, wenn die Karte angezeigt werden konnte.")]
        bool ShowNewRecord(IAppContext env,
            [ArgInfo("defno", "DefFileNo", "DefFileNo des Objekts oder Katalogs zum Erstellen", "VFMAPI_SelectTblNo")]
            int tableNo,
            [ArgInfo("transParent", "the parent record in case tableNo is a transaction","Parent der Bewegung falls tableNo eine Bewegung ist", IsOptional = true)]
            IRecord parent,
            [ArgInfo("showAsRoot", "show this page as root of the navigiation stack (old stack will be replaced)", "Als Startseite anzeigen, alter Navigationsstapel wird ersetzt", IsOptional = true)]
            bool showAsRoot);

        /// <summary>
        /// shows the given list of records of the same table number
        /// </summary>
        [BrickDefinition(Categories = new[] { "Mobile.Navigation" }, Scope = BrickScope.Gui)]
        [ApiFunction(DisplayName = "ShowRecordList", Description = "Shows the given list of records (of the same table number)", DescriptionDe = "Öffnet eine Karte mit dem angegebenen Datensatz.", ReturnDescription = "True, if card could be opened.", ReturnDescriptionDe = "True, wenn die Liste angezeigt werden konnte.")]
        bool ShowRecordList(IAppContext env,
            IList<IRecord> recordList,
            [ArgInfo("showAsRoot", "show this page as root of the navigiation stack (old stack will be replaced)", "Als Startseite anzeigen, alter Navigationsstapel wird ersetzt", IsOptional = true)]
            bool showAsRoot,
            [ArgInfo("headerFids", "List of field IDs that is to be shown as header", "Liste der Feld-IDs, die als Überschrift angezeigt werden soll", IsOptional = true)]
            IList<int> headerFids);

        /// <summary>
        /// shows the global search page.
        /// </summary>
        /// <param name="env">The AppContext</param>
        /// <param name="initSearchValue">value to search</param>
        /// <param name="showAsRoot">show the page as new root of the navigation stack</param>
        /// <returns>returns true if the global search page could be shown, false otherwise</returns>
        [BrickDefinition(Categories = new[] { "Mobile.Navigation"  }, Scope = BrickScope.Gui, Side = WebExecutionSide.Both)]
        [ApiFunction(DisplayName = "ShowGlobalSearch", Description = "shows the global search page", DescriptionDe = "Zeigt die globale Suche an.")]
        bool ShowGlobalSearch(IAppContext env, String initSearchValue,
            [ArgInfo("showAsRoot", "show the page as root if true, pushes the page if false", "Die Seite als neue Startseite der History anzeigen", IsOptional = true)]
                                  bool showAsRoot);

        /// <summary>
        /// shows the service coordinator.
        /// </summary>
        /// <param name="env">The AppContext</param>
        /// <param name="showAsRoot">show the page as new root of the navigation stack</param>
        /// <returns>returns true if the service could be shown, false otherwise</returns>
        [BrickDefinition(Categories = new[] { "Mobile.Navigation" }, Scope = BrickScope.Gui, Side = WebExecutionSide.Both)]
        [ApiFunction(DisplayName = "ShowServiceCoordinator", Description = "shows the service coordinator", DescriptionDe = "Zeigt den Service Coordinator an.")]
        bool ShowServiceCoordinator(IAppContext env,
            [ArgInfo("showAsRoot", "show the page as root if true, pushes the page if false", "Die Seite als neue Startseite der History anzeigen", IsOptional = true)]
            bool showAsRoot);

        /// <summary>
        /// shows the object/catalog overview.
        /// </summary>
        /// <param name="env">The AppContext</param>
        /// <param name="showAsRoot">show the page as new root of the navigation stack</param>
        /// <returns>returns true if the object/catalog overview could be shown, false otherwise</returns>
        [ApiFunction(DisplayName = "ShowObjectCatalogOverview", Description = "shows the object/catalog overview", DescriptionDe = "Zeigt die Objekt / Katalog Übersicht an.")]
        [BrickDefinition(Categories = new[] { "Mobile.Navigation" }, Scope = BrickScope.Gui, Side = WebExecutionSide.Both)]
        bool ShowObjectCatalogOverview(IAppContext env, [ArgInfo("showAsRoot", "show the page as root if true, pushes the page if false", "Die Seite als neue Startseite der History anzeigen", IsOptional = true)]
                                  bool showAsRoot);

        /// <summary>
        /// shows the compact overview.
        /// </summary>
        /// <param name="env">The AppContext</param>
        /// <param name="showAsRoot">show the page as new root of the navigation stack</param>
        /// <returns>returns true if the compact overview could be shown, false otherwise</returns>
        [ApiFunction(DisplayName = "ShowCompactOverview", Description = "shows the object/catalog overview", DescriptionDe = "Zeigt die Objekt / Katalog Übersicht an.")]
        [BrickDefinition(Categories = new[] { "Mobile.Navigation" }, Scope = BrickScope.Gui, Side = WebExecutionSide.Both)]
        bool ShowCompactOverview(IAppContext env, [ArgInfo("showAsRoot", "show the page as root if true, pushes the page if false", "Die Seite als neue Startseite der History anzeigen", IsOptional = true)]
                                  bool showAsRoot);

        /// <summary>
        /// shows the info page
        /// </summary>
        /// <param name="env">The AppContext</param>
        /// <param name="showAsRoot">show the page as new root of the navigation stack</param>
        /// <returns>returns true if the info page could be shown, false otherwise</returns>
        [ApiFunction(DisplayName = "ShowInfoPage", Description = "shows the info page", DescriptionDe = "Zeigt die Infoseite an.")]
        [BrickDefinition(Categories = new[] { "Mobile.Navigation" }, Scope = BrickScope.Gui, Side = WebExecutionSide.Both)]
        bool ShowInfo(IAppContext env, [ArgInfo("showAsRoot", "show the page as root if true, pushes the page if false", "Die Seite als neue Startseite der History anzeigen", IsOptional = true)]
                                  bool showAsRoot);

        /// <summary>
        /// shows a browser
        /// </summary>
        /// <param name="env">The AppContext</param>
        /// <param name="url">the url to browse to</param>
        /// <param name="content">the html content to show</param>
        /// <param name="showAsRoot">show the page as new root of the navigation stack</param>
        /// <returns>returns true if the browser could be shown, false otherwise</returns>
        [ApiFunction(DisplayName = "ShowBrowser", Description = "shows the card page", DescriptionDe = "Zeigt die Karten Seite an.")]
        [BrickDefinition(Categories = new[] { "Mobile.Navigation" }, Scope = BrickScope.Gui, Side = WebExecutionSide.Both)]
        bool ShowBrowser(IAppContext env,
            [ArgInfo("url", "the url to show", "Die URL die angezeigt werden soll.")]
                         string url,
            [ArgInfo("content", "the url to show", "Die URL die angezeigt werden soll.", IsOptional = true)]
                         string content,
            [ArgInfo("showAsRoot", "show the page as root if true, pushes the page if false", "Die Seite als neue Startseite der History anzeigen", IsOptional = true)]
            bool showAsRoot);

        /// <summary>
        /// shows the given url
        /// </summary>
        /// <param name="env">The AppContext</param>
        /// <param name="url">the url to show</param>
        /// <returns>returns true if the browser could be shown, false otherwise</returns>
        [BrickDefinition(Categories = new[] { "Mobile.Navigation" }, Scope = BrickScope.Gui, Side = WebExecutionSide.Both)]
        [ApiFunction(DisplayName = "NavigateToUrl", Description = "navigates to the given url", DescriptionDe = "Zeigt die Url im Browser View an.")]
        bool NavigateToUrl(IAppContext env,
            [ArgInfo("url", "the url to show", "Die URL die angezeigt werden soll.")]
            string url);

        /// <summary>
        /// log of the user
        /// </summary>
        /// <param name="env">The AppContext</param>
        /// <returns>returns true if the user was logged off, false otherwise</returns>
        [BrickDefinition(Categories = new[] { "Mobile.Navigation" }, Scope = BrickScope.Gui, Side = WebExecutionSide.Both)]
        [ApiFunction(DisplayName = "LogOff", Description = "log off the user and go back to login page", DescriptionDe = "Loggt den User aus und zeigt die Loginseite.")]
        bool LogOff(IAppContext env);

        /// <summary>
        /// Shows a loading overlay while a lambda definition is running
        /// </summary>
        /// <param name="env">The AppContext</param>
        /// <param name="message">The message to display during action</param>
        /// <param name="action">the lambda action to execute </param>
        [BrickDefinition(Categories = new[] { "Mobile.Navigation" }, Scope = BrickScope.Gui, Side = WebExecutionSide.Both)]
        [ApiFunction(DisplayName = "ShowLoadingOverlay", Description = "shows a loading overlay till the action lambda is complete", DescriptionDe = "Zeigt ein Overlay an bis der Action Lamba ausgeführt wurde.")]
        bool ShowLoadingOverlay(IAppContext env,
            string message,
            [LambdaArgumentDefinition(0, HasParameter = false)]
            object action);
    }
}
