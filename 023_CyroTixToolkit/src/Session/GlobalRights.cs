using CyroTix.MultiLang;
using CyroTix.Toolkit.Attributes;

namespace CyroTix.Toolkit.Session
{
    /// <summary>
    /// Represents global user rights, which are defined on user and role level.
    /// </summary>
    public enum GlobalRights
    {
        /// <summary>
        /// No rights assigned.
        /// </summary>
        [Lang("1302#keins")]
        None = 0,
        /// <summary>
        /// Administrator (owns all rights like the supervisor).
        /// </summary>
        [Lang("1303#Administrator (Besitzt alle Rechte wie der Supervisor)")]
        Administrator = 1,
        /// <summary>
        /// Execute selections.
        /// </summary>
        [Tooltip("1305#Die Auswahl darf generell benutzt werden.")]
        [Lang("1306#Auswahl ausführen")]
        SelectionExecute = 3,
        /// <summary>
        /// Edit selections.
        /// </summary>
        [Tooltip("7428#Selektionen, Listen, Filter und Ausgaben können eingegeben, geändert oder gelöscht werden. Aber nur für die Rollen, denen der Anwender angehört.")]
        [Lang("1308#Auswahl bearbeiten")]
        SelectionEdit = 4,
        /// <summary>
        /// Edit availabilities of selections.
        /// </summary>
        [Tooltip("7429#Bei Selektionen, Listen, Filtern und Ausgaben  kann der aktuelle Anwender die Verfügbarkeit für die Rollen einstellen, denen er selbst angehört.")]
        [Lang("1310#Auswahl Verfügbarkeiten bearbeiten")]
        SelectionEditAvailabilities = 5,
        /// <summary>
        /// Edit every selection
        /// </summary>
        [Tooltip("7430#Alle vorhandenen Selektionen, Listen, Filter und Ausgaben  können eingegeben, geändert oder gelöscht werden - auch die von Rollen, die der Anwender nicht besitzt. Außerdem erhält der Anwender das Recht, die Verfügbarkeiten einzustellen.")]
        [Lang("8316#Auswahlkomponenten anderer Anwender bearbeiten")]
        SelectionEditAll = 6,
        /// <summary>
        /// Use of sum and group functions.
        /// </summary>
        [Tooltip("1313#Nutzung von Aggregatfunktionen in Listen (wie Gruppierung, Summierung usw.) erlauben.")]
        [Lang("1314#Auswahl Listen Aggregatfunktionen nutzen")]
        SelectionAggregationsGranted = 7,
        /// <summary>
        /// Edit selections for service coordinator.
        /// </summary>
        [Tooltip("1317#Ein Anwender kann für alle Selektionen, die er in der Auswahl bearbeiten darf, auch einstellen, ob sie im Service Coordinator erscheinen sollen und das Symbol hierfür ändern.")]
        [Lang("1318#Auswahl Service Coordinator bearbeiten")]
        ServiceCoordinatorEdit = 9,
        /// <summary>
        /// Output data directly to files.
        /// </summary>
        [Lang("1320#Auswahl Ausgabeart Datei")]
        [Tooltip("1319#Ein Anwender darf Daten in Dateien (CSV, ASCII, Excel, etc) ausgeben.")]
        SelectionFileoutput = 10,
        /// <summary>
        /// Output data by chart.
        /// </summary>
        [Lang("1322#Auswahl Ausgabeart Diagramm")]
        [Tooltip("1321#Anwender darf Daten in Form von Diagrammen darstellen.")]
        SelectionChartoutput = 11,
        /// <summary>
        /// Output data to print.
        /// </summary>
        [Lang("1324#Auswahl Ausgabeart Druck")]
        [Tooltip("1323#Anwender darf Daten drucken.")]
        SelectionPrintoutput = 12,
        /// <summary>
        /// Edit of print forms.
        /// </summary>
        [Lang("9404#Druck: Auswahl Ausgabeart Druck Formulare bearbeiten")]
        [Tooltip("9405#Anwender darf persönliche Druckformulare erstellen und bearbeiten.")]
        SelectionPrintoutputEdit = 13,
        /// <summary>
        /// Output data to calendar.
        /// </summary>
        [Tooltip("1329#Anwender darf Daten in den Kalender übergeben.")]
        [Lang("1330#Auswahl Ausgabeart Kalender")]
        SelectionCalendarOutput = 15,
        /// <summary>
        /// Access right management page.
        /// </summary>
        [Lang("1331#Benutzung der Rechteverwaltung")]
        UseRightManagement = 16,
        /// <summary>
        /// Move a transaction.
        /// </summary>
        [Lang("1332#Bewegungen verschieben")]
        MoveTransactions = 17,
        /// <summary>
        /// Execute import directly.
        /// </summary>
        [Lang("1338#Import ausführen")]
        ImportExecute = 24,
        /// <summary>
        /// Save and edit imports.
        /// </summary>
        [Lang("1339#Import bearbeiten")]
        ImportEdit = 25,
        /// <summary>
        /// Edit import components of other users.
        /// </summary>
        [Lang("8317#Importkomponenten anderer Anwender bearbeiten")]
        ImportEditAll = 26,
        /// <summary>
        /// Set import availabilities.
        /// </summary>
        [Lang("1341#Import Verfügbarkeiten bearbeiten")]
        ImportEditAvailabilities = 27,
        /// <summary>
        /// Import source: LH-Format.
        /// </summary>
        [Lang("1342#Importquelle LH-Format")]
        ImportSourceSettingLh = 28,
        /// <summary>
        /// Import source: CSV (Comma-Separated-Values).
        /// </summary>
        [Lang("1343#Importquelle CSV")]
        ImportSourceSettingCsv = 29,
        /// <summary>
        /// Import source: Secutest
        /// </summary>
        [Lang("1345#Importquelle Secutest")]
        ImportSourceSettingSecutest = 31,
        /// <summary>
        /// Import source: Unimet1X00
        /// </summary>
        [Lang("1346#Importquelle Unimet1X00")]
        ImportSourceSettingUnimet1X00 = 32,
        /// <summary>
        /// Import source: Unimet30X
        /// </summary>
        [Lang("1347#Importquelle Unimet30X")]
        ImportSourceSettingUnimet30X = 33,
        /// <summary>
        /// Import source: Unimet800
        /// </summary>
        [Lang("1348#Importquelle Unimet800")]
        ImportSourceSettingUnimet800 = 34,
        /// <summary>
        /// Import source: SecuStar
        /// </summary>
        [Lang("4117#Importquelle SecuStar")]
        ImportSourceSettingSecustar = 35,
        /// <summary>
        /// Import source: SPL
        /// </summary>
        [Lang("5519#Importquelle SPL")]
        ImportSourceSettingSpl = 36,
        /// <summary>
        /// Import source: service provider
        /// </summary>
        [Lang("5520#Importquelle Dienstleister")]
        ImportSourceSettingServiceProvider = 37,
        /// <summary>
        /// Import source: Metron
        /// </summary>
        [Lang("5521#Importquelle Metron")]
        ImportSourceSettingMetron = 38,

        /// <summary>
        /// Use dashboards.
        /// </summary>
        [Tooltip("6942#Dashboards können betrachtet werden, die für den Anwender persönlich oder eine seiner Rollen verfügbar sind")]
        [Lang("6948#Dashboards betrachten")]
        LHDashboardView = 39,
        /// <summary>
        /// Import source: Secutest4
        /// </summary>
        [Lang("7852#Importquelle Secutest4")]
        ImportSourceSettingSecutest4 = 40,
        /// <summary>
        /// Edit dashboards.
        /// </summary>
        [Tooltip("9008#Veraltet")]
        [Lang("6946#Dashboards bearbeiten")]
        LHDashboardEdit = 41,

        /// <summary>
        /// Edit all dashboards (dashboard administration).
        /// </summary>
        [Tooltip("6945#Alle Dashboards können bearbeitet werden (Dashboard-Administrator)")]
        [Lang("6947#Dashboards ALLE Bearbeiten")]
        LHDashboardEditAll = 42,

        /// <summary>
        /// Use navigator
        /// </summary>
        [Lang("1356#Navigator: Erlauben")]
        LHNavAllow = 45,
        /// <summary>
        /// Generate transactions automatically.
        /// </summary>
        [Lang("1370#Multi: Automatisch Bewegungen generieren")]
        MultiGenerateAutomaticTransactions = 59,
        /// <summary>
        /// Remove many selected records at once.
        /// </summary>
        [Lang("1373#Multi: Selektierte Daten löschen")]
        MultiDeleteSelectedData = 62,
        /// <summary>
        /// Overwrite a complete column with one value.
        /// </summary>
        [Lang("1374#Multi: Spalten überschreiben")]
        MultiOverwriteColumns = 63,
        /// <summary>
        /// Set up application users.
        /// </summary>
        [Lang("1384#@APPNAME@- Anwender einrichten")]
        OrganizeLogOnUser = 73,
        /// <summary>
        /// Reset password by administrator.
        /// </summary>
        [Lang("729#Passwort zurücksetzen")]
        ResetPw = 74,
        /// <summary>
        /// Execute rules manually.
        /// </summary>
        [Lang("1385#Multi: Regeln ausführen")]
        MultiExecuteRules = 75,
        /// <summary>
        /// Use document management system
        /// </summary>
        [Lang("1386#DMS benutzen")]
        UseDms = 76,
        /// <summary>
        /// Revert checkout by other user
        /// </summary>
        [Lang("1387#DMS: Auschecken bei anderen Anwendern rückgängig machen")]
        DmsRevertCheckout = 77,
        /// <summary>
        /// Translate all language entries
        /// </summary>
        [Lang("1390#Auswahl und Import: Bezeichnungen von Komponenten in allen Sprachen bearbeiten")]
        EditComponentNamesInAllLanguages = 80,
        /// <summary>
        /// Execute cross-object selections.
        /// </summary>
        [Tooltip("5406#Die Übergreifende Auswahl darf benutzt werden.")]
        [Lang("5407#Auswahl Übergreifende Auswahl ausführen")]
        SelectionOverAllObjectsExecute = 81,
        /// <summary>
        /// Output data by cad-export.
        /// </summary>
        [Tooltip("1395#Anwender darf Daten nach CAD übergeben.")]
        [Lang("1396#Auswahl Ausgabeart CAD")]
        SelectionCadOutput = 83,
        /// <summary>
        /// Edit private selections.
        /// </summary>
        [Tooltip("7431#Persönliche Selektionen, Listen, Filter und Ausgaben können eingegeben, geändert oder gelöscht werden.")]
        [Lang("1398#Auswahl bearbeiten, persönlich")]
        SelectionEditPrivate = 84,
        /// <summary>
        /// Execute combi-selections.
        /// </summary>
        [Lang("1400#Auswahl Kombiselektionen ausführen")]
        [Tooltip("1399#Kombiselektionen dürfen benutzt werden.")]
        SelectionCombiExecute = 85,
        /// <summary>
        /// RightsCad: start/stop CAD-data imports.
        /// </summary>
        [Lang("2685#CAD - Import starten")]
        CadStartImport = 86,
        /// <summary>
        /// RightsCad: Edit CAD-geometry assignments.
        /// </summary>
        [Lang("2684#CAD - Geometrien importieren")]
        CadGeoImport = 87,
        /// <summary>
        /// RightsCad: Show toolwindow for card management.
        /// </summary>
        [Lang("2063#CAD - Toolwindow für die Karten anzeigen")]
        CadShowCardToolwindow = 90,
        /// <summary>
        /// Execute data exports.
        /// </summary>
        [Lang("3415#Export ausführen")]
        ExportExecute = 91,
        /// <summary>
        /// Start Windows processes.
        /// </summary>
        [Lang("4726#Windows Prozesse starten")]
        ProcessExecute = 93,
        /// <summary>
        /// Start Windows processes on the server rather than on the client; granted separately from
        /// ProcessExecute, so holding one of the two never implies the other.
        /// </summary>
        [Lang("4766#Windows Prozesse auf dem Server starten")]
        ProcessExecuteOnServer = 94,
        /// <summary>
        /// Local file can be removed after checkin
        /// </summary>
        [Lang("5875#DMS: Quelldatei darf nach dem Einchecken automatisch gelöscht werden")]
        DmsDeleteLocalFile = 95,
        /// <summary>
        /// Edit custom print definitions
        /// </summary>
        [Lang("6535#CustomPages benutzen")]
        UseCustomPages = 96,
        /// <summary>
        /// Save XML-Log-Files
        /// </summary>
        [Lang("6908#Logdateien speichern")]
        SaveLogs = 97,
        /// <summary>
        /// Edit private dashboards.
        /// </summary>
        [Tooltip("6943#Dashboards können bearbeiten werden, die für den Anwender persönlich verfügbar sind")]
        [Lang("6941#Dashboards bearbeiten, persönlich")]
        LHDashboardEditPrivate = 98,
        /// <summary>
        /// Import source: Profitest Master
        /// </summary>
        [Lang("7853#Importquelle Profitest Master")]
        ImportSourceSettingProfiM = 99,
        /// <summary>
        /// Edit print forms with free SQL statements
        /// </summary>
        [Lang("8295#Druck: FreeSQL Druckformulare bearbeiten")]
        CustomPrintFormsEditable = 100,
        /// <summary>
        /// Import source: DRAEGER
        /// </summary>
        [Lang("8108#Importquelle Dräger")]
        ImportSourceSettingDraeger = 101,

        /// <summary>
        /// El alterar el diseño sea posible
        /// </summary>
        [Lang("8189#Kartenansicht konfigurierbar")]
        LayoutManagementIsEnabled = 102,

        /// <summary>
        /// La gestión de la distribución está visible, pero restringida (si tiene en cuenta también la opción LayoutManagement IsEnabled)
        /// </summary>
        [Lang("8190#Verwaltung der Kartenansicht sichtbar")]
        LayoutManagementIsVisible = 103,

        /// <summary>
        /// La presentación se puede compartir.
        /// </summary>
        [Lang("8106#Kartenansicht freigeben")]
        LayoutSharing = 104,

        /// <summary>
        /// Se puede utilizar el tipo de salida de impresión "correo electrónico con PDF".
        /// </summary>
        [Lang("8337#Druck: E-Mail mit PDF")]
        [Tooltip("8338#Die Druck-Ausgabeart \"E-Mail mit PDF\" darf verwendet werden.")]
        PrintEMailWithPdf = 105,

        /// <summary>
        /// La interfaz BIM se puede administrar.
        /// </summary>
        [Tooltip("8559#Die BIM-Schnittstelle darf verwaltet werden.")]
        [Lang("8558#BIM-Schnittstelle verwalten")]
        BIMAdministration = 106,

        /// <summary>
        /// El usuario tiene los derechos necesarios para utilizar las interfaces BIM.
        /// </summary>
        [Lang("8560#BIM-Schnittstelle verwenden")]
        [Tooltip("8561#Die BIM-Schnittstelle darf verwendet werden.")]
        BIMUsage = 107,

        /// <summary>
        /// Limited administrator for CAFM-PrüfManager/Direct with access to menues that are necessary for the service provider.
        /// </summary>
        [Tooltip("8673#Administrator mit eingeschränkten Berechtigungen.")]
        [Lang("8672#eingeschränkter Administrator")]
        LimitedAdministrator = 108,

        /// <summary>
        /// Import source: Safetytest
        /// </summary>
        [Lang("8759#Importquelle Safetytest")]
        ImportSourceSettingSafetytest = 109,

        /// <summary>
        /// Execute FreeSQL-Selections in PrüfManager
        /// </summary>
        [Tooltip("8788#Die FreeSQL-Auswahl darf generell benutzt werden.")]
        [Lang("8789#FreeSQL-Auswahl ausführen")]
        SelectionFreeSqlExecute = 110,
        /// <summary>
        /// Import source: AddIn
        /// </summary>
        [Lang("3401#Prüfdatenimport")]
        ImportSourceSettingAddIn = 111,

        /// <summary>
        /// Edit of print forms for my roles
        /// </summary>
        [Tooltip("9401#Druckformulare können eingegeben, geändert oder gelöscht werden für alle Rollen, denen der Anwender angehört.")]
        [Lang("9400#Druck: Druckformulare für alle eigenen Rollen bearbeiten")]
        PrintFormularEditForMyRoles = 112,

        /// <summary>
        /// Edit of print forms for every roles
        /// </summary>
        [Tooltip("9403#Druckformulare können eingegeben, geändert oder gelöscht werden auch für Rollen, denen der Anwender nicht angehört.")]
        [Lang("9402#Druck: Druckformulare anderer Anwender bearbeiten")]
        PrintFormularEditAll = 113,

        /// <summary>
        /// Allow support sessions.
        /// </summary>
        [Tooltip("9421#Support Session erlauben")]
        [Lang("9421#Support Session erlauben")]
        SupportSession = 114,

        /// <summary>
        /// Edit of print options for my roles
        /// </summary>
        [Tooltip("9426#Druckoptionen können eingegeben, geändert oder gelöscht werden für alle Rollen, denen der Anwender angehört.")]
        [Lang("9425#Druck: Druckoptionen für alle eigenen Rollen bearbeiten")]
        PrintOptionsEditForMyRoles = 115,

        /// <summary>
        /// Edit of print options for every roles
        /// </summary>
        [Tooltip("9428#Druckoptionen können eingegeben, geändert oder gelöscht werden auch für Rollen, denen der Anwender nicht angehört.")]
        [Lang("9427#Druck: Druckoptionen anderer Anwender bearbeiten")]
        PrintOptionsEditAll = 116,
    }
}
