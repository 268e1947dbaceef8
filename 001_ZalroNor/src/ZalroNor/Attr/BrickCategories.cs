/*
 * Names category paths as string constants; each dot adds one level, so "Coding.IO.Path" sits
 * under "Coding.IO", which sits under "Coding". The class holds no state or logic, only public
 * const strings. Because they are const, the compiler copies each value into every assembly that
 * uses it, so a changed value reaches those assemblies only after they are rebuilt. The value, not
 * the constant's name, gives the path. Several names begin with a prefix that differs from their
 * value's first segment.
 */
namespace ZalroNor.Attr
{
    /// <summary>
    /// Static with only constants, so it can't be instantiated and nothing in it changes at run
    /// time.
    /// </summary>
    public static class BrickCategories
    {
        /// <summary>
        /// Declaration order has no effect on nesting; "Coding", the parent of this path, is
        /// declared next.
        /// </summary>
        public const string CodingLiterals = "Coding.Literals";

        public const string Coding = "Coding";
        
        public const string CodingMath = "Coding.Math";

        public const string CodingLists = "Coding.Lists";

        public const string CodingMisc = "Coding.Misc";

        public const string CodingOperators = "Coding.Operators";

        public const string CodingStructures = "Coding.Structures";

        public const string CodingAsync = "Coding.Async";

        public const string CodingIo = "Coding.IO";

        /// <summary>
        /// Two levels below "Coding", and one below the CodingIo path.
        /// </summary>
        public const string CodingIoPath = "Coding.IO.Path";

        public const string CodingCollections = "Coding.Collections";

        public const string CodingWindows = "Coding.Windows";

        public const string Program = "Program";

        public const string CodingCasts = "Coding.Casts";

        public const string CodingCache = "Coding.Cache";

        public const string CodingDb = "Coding.Db";

        /// <summary>
        ///   Обозначает бриковые категории, которые предлагают функции
        ///   для диагностики
        /// </summary>
        public const string CategoryDiagnostics = "Coding.Diagnostics";

        /// <summary>
        ///   Обозначает бриковые категории, которые предлагают функции
        ///   для администрирования
        /// </summary>
        public const string CategoryAdmin = "Coding.Admin";


		/// <summary>
		/// The segment "DMP" is upper case in the value; copy it exactly, since "Modules.DMS"
		/// elsewhere is a different path.
		/// </summary>
		public const string ModulesDMP = "Modules.DMP";

        public const string ModulesMail = "Modules.Mail";

		public const string CodingStrings = "Coding.Strings";

		public const string CodingKeyValuePair = "Coding.KeyValuePair";

        public const string CodingDateTime = "Coding.DateTime";

        public const string CodingRuleException = "Coding.RuleException";
		
        public const string CodingStringBuilder = "Coding.StringBuilder";

        /// <summary>
        /// The value is "Modules.Mail.Ui", so this nests under ModulesMail even though the name
        /// puts Ui before Mail.
        /// </summary>
        public const string ModulesUiMail = "Modules.Mail.Ui";
        /// <summary>
        ///   Обозначает бриковые категории из набора CodingDebug
        /// </summary>
        public const string CodingDebug = "Coding.Debug";


        /// <summary>
        /// Обозначает бриковые категории из набора Application.Localisation
        /// </summary>
        public const string ApplicationLocalisation = "Application.Localisation";

        /// <summary>
        /// Обозначает бриковые категории из набора ApplicationDialogs
        /// </summary>
        public const string ApplicationDialogs = "Application.Dialogs";

        /// <summary>
        /// Nests under ApplicationDialogs; note the lower-case "bar" in "Progressbar".
        /// </summary>
        public const string ApplicationProgressbar = "Application.Dialogs.Progressbar";

        /// <summary>
        /// Обозначает бриковые категории из набора Application.Compact
        /// </summary>
        public const string ApplicationCompact = "Application.Compact";

        /// <summary>
        /// Обозначает бриковые категории из набора Application
        /// </summary>
        public const string Application = "Application";

        /// <summary>
        ///   Обозначает бриковые категории предоставляющие функции для работы
        ///   с внешними сервисами
        /// </summary>
        public const string WebServiceBrickCategory = "WebServices";

   


        /////////////////////////////////////////////////////////////////////
        //
        // Vm Common
        //
        /////////////////////////////////////////////////////////////////////

        public const string BasicsEnvironment = "Basics.Environment";

        /// <summary>
        /// First of the "Basics.Def" children; their parent BasicsDef and the root Basics are
        /// declared further down in this group.
        /// </summary>
        public const string BasicsDefTabs = "Basics.Def.Tabs";

        public const string BasicsDefRange = "Basics.Def.Range";

        public const string BasicsDefCatalog = "Basics.Def.Catalog";

        public const string BasicsDefUtrans = "Basics.Def.UTrans";

        /// <summary>
        /// Three levels below "Basics": Basics.Def, then Basics.Def.Field (BasicsDefField), then
        /// AccessByDefField.
        /// </summary>
        public const string BasicsDefFieldAccessByDefField = "Basics.Def.Field.AccessByDefField";

        /// <summary>
        /// Same trailing segments as BasicsDefFieldAccessByDefField, but rooted at
        /// "Coding.UnitTest.Def". Its parents are CodingUnittestDefField, CodingUnittestDef and
        /// CategoryUnitTest.
        /// </summary>
        public const string CodingUnittestDefFieldAccessByDefField = "Coding.UnitTest.Def.Field.AccessByDefField";

        /// <summary>
        /// The "Field" here is a child of "Basics.Def.CustomPages", not of "Basics.Def.Field".
        /// </summary>
        public const string BasicsDefCustomPagesField = "Basics.Def.CustomPages.Field";

        public const string BasicsDefCustomPages = "Basics.Def.CustomPages";

        public const string BasicsDefFieldAccessByFid = "Basics.Def.Field.AccessByFid";

        public const string BasicsDefField = "Basics.Def.Field";

        public const string CodingUnittestDefField = "Coding.UnitTest.Def.Field";

        /// <summary>
        /// Nests under BasicsDefDefCat, whose value repeats "Def" as "Basics.Def.DefCat".
        /// </summary>
        public const string BasicsDefDefCatMembers = "Basics.Def.DefCat.Members";

        public const string BasicsDefDefCat = "Basics.Def.DefCat";

        public const string BasicsDef = "Basics.Def";

        public const string CodingUnittestDef = "Coding.UnitTest.Def";

        public const string Basics = "Basics";


        /////////////////////////////////////////////////////////////////////
        //
        // Programming
        //
        /////////////////////////////////////////////////////////////////////

        public const string CodingWebJson = "Coding.Web.Json";

        /// <summary>
        /// The Json children nest under CodingWebJson, which in turn sits under CodingWeb
        /// ("Coding.Web").
        /// </summary>
        public const string CodingWebJsonArray = "Coding.Web.Json.Array";

        public const string CodingWebJsonObject = "Coding.Web.Json.Object";

        public const string CodingWebJsonSerialization = "Coding.Web.Json.Serialization";


        /////////////////////////////////////////////////////////////////////
        //
        // Vm Common
        //
        /////////////////////////////////////////////////////////////////////

        public const string BasicsDataBase = "Basics.DataBase";

        /// <summary>
        /// The value is "Basics.Def.FId" with a capital I. It is a sibling of "Basics.Def.Field",
        /// not the same string and not its child.
        /// </summary>
        public const string BasicsDefFid = "Basics.Def.FId";

        public const string BasicsRecord = "Basics.Record";

        public const string BasicsRecordChecks = "Basics.Record.Checks";

        public const string BasicsRecordFieldValueItem = "Basics.Record.FieldValueItem";

        public const string BasicsErrorHandling = "Basics.ErrorHandling";

        public const string BasicsRecordSeries = "Basics.Record.Series";

        public const string BasicsRecordCalc = "Basics.Record.Calc";

        public const string BasicsRecordChecksTrans = "Basics.Record.Checks.Trans";

        /// <summary>
        /// The value goes one level deeper than the name: "Basics.Security.Authentication". No
        /// constant here holds "Basics.Security" on its own.
        /// </summary>
        public const string BasicsSecurity = "Basics.Security.Authentication";

        public const string BasicsRights = "Basics.Rights";

        /// <summary>
        /// Ends in "Rights" like BasicsRights, but sits under "Coding.UnitTest", not "Basics".
        /// </summary>
        public const string CodingUnittestRights = "Coding.UnitTest.Rights";
        
        public const string BasicsDataBaseSql = "Basics.DataBase.Sql";

        public const string ModulesServer = "Modules.Server";

        public const string CodingXml = "Coding.Xml";

        /// <summary>
        /// The value ends in "LanronoReST" with mixed case. Keep it exact.
        /// </summary>
        public const string InterfacesLanrono = "Interfaces.LanronoReST";

        public const string CodingFtp = "Coding.Ftp";
        
        public const string CodingWeb = "Coding.Web";

        public const string ModulesBrowserWindow = "Modules.BrowserWindow";
        
        /// <summary>
        /// This, BasicsImportTif and BasicsImport all begin with "Modules", not "Basics". So Csv
        /// and Tif nest under "Modules.Import", alongside ImportAttributes.
        /// </summary>
        public const string BasicsImportCsv = "Modules.Import.Csv";

        public const string BasicsImportTif = "Modules.Import.Tif";

        public const string BasicsImport = "Modules.Import";

        public const string ImportAttributes = "Modules.Import.Attributes";

        public const string CodingUnitTestUiPrint = "Coding.UnitTest.Ui.Print";
        
        public const string ModulesSelectionFreeSql = "Modules.Selection.FreeSql";

        /// <summary>
        /// Two segments below ModulesSelectionFreeSql. No constant here holds
        /// "Modules.Selection.FreeSql.Output" by itself.
        /// </summary>
        public const string ModulesSelectionFreeSqlOutputGrid = "Modules.Selection.FreeSql.Output.Grid";

        public const string ModulesExport = "Modules.Export";

        public const string ModulesSelectionOutput = "Modules.Selection.Output";

        /// <summary>
        /// Monitor, Calendar and the DashboardChart path all nest under ModulesSelectionOutput
        /// ("Modules.Selection.Output").
        /// </summary>
        public const string ModulesSelectionOutputMonitor = "Modules.Selection.Output.Monitor";
        
        public const string ModulesSelectionOutputCalendar = "Modules.Selection.Output.Calendar";

        public const string ModulesSelectionList = "Modules.Selection.List";

        public const string ModulesSelectionFilter = "Modules.Selection.Filter";

        public const string ApplicationModules = "Application.Modules";

        /// <summary>
        /// Parent of the FreeSql, Output, List, Filter and Multi paths declared around it.
        /// </summary>
        public const string ModulesSelection = "Modules.Selection";

        public const string ModulesSelectionMulti = "Modules.Selection.Multi";

        /// <summary>
        /// The value spells out "Cryptography" in full, unlike the short name.
        /// </summary>
        public const string ModulesCrypto = "Modules.Cryptography";

        public const string ModulesWaveLicense = "Modules.WaveLicense";

        public const string ModulesSaml = "Modules.Saml";

        /// <summary>
        /// Nests under ModulesSelectionMulti, three levels below "Modules".
        /// </summary>
        public const string ModulesSelectionMultiDialog = "Modules.Selection.Multi.Dialog";

        /// <summary>
        /// The SeriesDefinition children come first; their parent BasicsSeriesDefinition is
        /// declared after the last of them.
        /// </summary>
        public const string BasicsSeriesDefinitionDates = "Basics.SeriesDefinition.Dates";

        public const string BasicsSeriesDefinitionPeriodicUpdate = "Basics.SeriesDefinition.PeriodicUpdate";

        public const string BasicsSeriesDefinitionValidity = "Basics.SeriesDefinition.Validity";

        public const string BasicsSeriesDefinitionYearly = "Basics.SeriesDefinition.Yearly";

        public const string BasicsSeriesDefinitionMonthly = "Basics.SeriesDefinition.Monthly";

        public const string BasicsSeriesDefinitionWeekly = "Basics.SeriesDefinition.Weekly";

        public const string BasicsSeriesDefinitionPeriod = "Basics.SeriesDefinition.Period";

        public const string BasicsSeriesDefinitionGeneral = "Basics.SeriesDefinition.General";

        public const string BasicsSeriesDefinitionDaily = "Basics.SeriesDefinition.Daily";

        public const string BasicsSeriesDefinition = "Basics.SeriesDefinition";

        /// <summary>
        /// The value ends in "Series" with a capital S, though the name writes "Uiseries".
        /// </summary>
        public const string CodingUnitTestUiseries = "Coding.UnitTest.Ui.Series";

        /// <summary>
        /// This and CodingUiWindow begin with "Ui", not "Coding", and the window value is
        /// "Ui.DocWindow". No constant here holds "Ui" by itself.
        /// </summary>
        public const string CodingUiRibbon = "Ui.Ribbon";

        public const string CodingUiWindow = "Ui.DocWindow";

        public const string ApplicationMain = "Application.Main";

        public const string ApplicationRibbon = "Application.Ribbon";

        public const string ApplicationWindow = "Application.Window";

        public const string ModulesStore = "Modules.Store";

        /// <summary>
        /// Nests under ApplicationDialogs, like the LinkTransDialog, RemoteDialog and
        /// MeasurementHistoryDialog paths further down.
        /// </summary>
        public const string ApplicationDialogsSelectableRecords = "Application.Dialogs.SelectableRecords";

        public const string ApplicationKeyboard = "Application.Keyboard";

        /// <summary>
        /// A single-segment path, like Options, Program, Modules and WebServiceBrickCategory.
        /// </summary>
        public const string Misc = "Misc";

        /// <summary>
        /// Terms and Tools nest under BasicsSupervisorOptions, which is declared between them.
        /// </summary>
        public const string BasicsSupervisorOptionsTerms = "Basics.SupervisorOptions.Terms";

        public const string BasicsSupervisorOptions = "Basics.SupervisorOptions";

        public const string BasicsSupervisorOptionsTools = "Basics.SupervisorOptions.Tools";

        public const string BasicsOpp = "Basics.Opp";

        public const string Options = "Options";

        public const string ModulesPrint = "Modules.Print";

        /// <summary>
        /// The value ends in "Catalog", not the "Cat" of the name.
        /// </summary>
        public const string CodingUnitTestUiCat = "Coding.UnitTest.Ui.Catalog";

        public const string ModulesCalendar = "Modules.Calendar";

        public const string ModulesDmsCard = "Modules.DMS.Card";

        /// <summary>
        /// Despite "Namespace" in its name, this and the next constant hold "Modules." category
        /// paths, like the other members.
        /// </summary>
        public const string BalloonTipNamespace = "Modules.BalloonTip";

        public const string LyncNamespace = "Modules.Lync";

        /// <summary>
        /// Root of every "Modules." path in this class.
        /// </summary>
        public const string Modules = "Modules";

        /// <summary>
        /// Bricks zum Ausführen von Prozessvorlagen (e.g. AUS/EIN Settings etc.)
        /// </summary>
        public const string ModulesProcess = "Modules.Process";

        public const string ModulesPackages = "Modules.Packages";

        /// <summary>
        /// Nests under ModulesCardsUi. These paths use upper-case "UI", while "Coding.UnitTest.Ui"
        /// and "Modules.Mail.Ui" use "Ui", so copy the casing exactly.
        /// </summary>
        public const string ModulesCardsUiCad = "Modules.Cards.UI.CAD";

        /// <summary>
        ///   Mодуль CAD-интеграции
        /// </summary>

        public const string BasicsCad = "Basics.Cad";


        /// <summary>
        ///   Категория для тестирования по API
        /// </summary>
        public const string ModulesCadTestCad = "Modules.Test.CAD";


        /// <summary>
        ///   BIM-Категория, включает в себя IFC-типы
        /// </summary>
        public const string BasicsBim = "Basics.Bim";

        //
        //Brick categories for Modules.Cards.Ui.Dialogs
        //

        public const string ApplicationDialogsLinktransdialog = "Application.Dialogs.LinkTransDialog";

        /// <summary>
        /// Both dialog paths here nest under ApplicationDialogs.
        /// </summary>
        public const string ApplicationDialogsRemotedialog = "Application.Dialogs.RemoteDialog";

        public const string ApplicationDialogsMeasurementHistoryDialog = "Application.Dialogs.MeasurementHistoryDialog";

        public const string ModulesCards = "Modules.Cards";
        /// <summary>
        /// Navigation and UI nest under ModulesCards; ModulesCardsUiRibbon further down goes one
        /// level deeper, under ModulesCardsUi.
        /// </summary>
        public const string ModulesCardsNavigation = "Modules.Cards.Navigation";
        public const string ModulesCardsUi = "Modules.Cards.UI";
        /// <summary>
        /// The "Mobile." children are declared before their parent Mobile.
        /// </summary>
        public const string MobileCard = "Mobile.Card";
        public const string MobileNavigation = "Mobile.Navigation";
        public const string MobileMenu = "Mobile.Menu";
        public const string MobileButtons = "Mobile.Buttons";
        public const string MobileOverviewPage = "Mobile.OverviewPage";
        public const string Mobile = "Mobile";
        public const string MobileMainMenu = "Mobile.MainMenu";
        /// <summary>
        /// Three levels below "Modules", with the upper-case "UI" segment of ModulesCardsUi.
        /// </summary>
        public const string ModulesCardsUiRibbon = "Modules.Cards.UI.Ribbon";
        

        /// <summary>
        /// Parent of Card and MessageBox here, and of the Print, Series and Catalog paths
        /// elsewhere. It nests under CategoryUnitTest.
        /// </summary>
        public const string CodingUnitTestUi = "Coding.UnitTest.Ui";

        public const string CodingUnitTestUiCard = "Coding.UnitTest.Ui.Card";

        /// <summary>
        /// The value spells out "MessageBox", unlike the "MsgBox" in the name.
        /// </summary>
        public const string CodingUnitTestUiMsgBox = "Coding.UnitTest.Ui.MessageBox";

        public const string ModulesSnmp = "Modules.Snmp";

        /// <summary>
        ///   Used for Graphviz charts in Dashboards.
        /// </summary>
        public const string DashboardChart = "Modules.Selection.Output.Chart";

        /// <summary>
        /// Parent of DashboardViewer and DashboardRecorder; the chart path DashboardChart nests
        /// under "Modules.Selection.Output" instead.
        /// </summary>
        public const string Dashboard = "Modules.Dashboard";

        public const string DashboardViewer = "Modules.Dashboard.Viewer";

        public const string ModuleTask = "Modules.Task";
        
        /// <summary>
        /// The value is "Modules.Storage", a sibling of "Modules.Task", not a child of it.
        /// </summary>
        public const string ModuleTaskStorage = "Modules.Storage";

        public const string ModulesDms =  "Modules.DMS";

        /// <summary>
        /// Nests under ModulesDms, as does ModulesDmsCard.
        /// </summary>
        public const string ModulesDmsData = "Modules.DMS.Data";

        public const string ModulesNavigator = "Modules.Navigator";

        public const string CodingSap = "Coding.Sap";

        /// <summary>
        /// Nests under Dashboard ("Modules.Dashboard").
        /// </summary>
        public const string DashboardRecorder = "Modules.Dashboard.Recorder";

        public const string FormulaNamespace = "Modules.Formula";

        public const string Crosstab = "Modules.Crosstab";

        /// <summary>
        /// Root of every "Coding.UnitTest" path, one level below "Coding".
        /// </summary>
        public const string CategoryUnitTest = "Coding.UnitTest";

        public const string ModulesTestDevices = "Modules.TestDevices";

        /// <summary>
        /// Declared last, but it nests directly under "Modules" like the other single-level module
        /// paths.
        /// </summary>
        public const string ModulesQpro = "Modules.Qpro";


    }
}
