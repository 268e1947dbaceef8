/*
 * Defines the built-in rule names as string constants, each tagged with a RuleScope attribute that
 * marks the rule as Server, Client or Both, and also defines the RuleScope enum those tags use.
 * The names are dot-separated paths, and every constant except the two Dms ones begins with "0.".
 * The three SystemMulti constants carry a {0} slot that string.Format fills. C# compiles const
 * strings into the code that uses them, so users receive only the text, and the scope tag can be
 * read only by reflecting over the declaring field. In RuleScope, Server is 0 and therefore the
 * default value, Client is 1 and Both is 2.
 */
using CyroTix.Toolkit.Client;

namespace CyroTix.Toolkit.Consts {
    /// <summary>
    /// Built-in TOOL|KIT rule names which allow interaction with TOOL|KIT.
    /// Target rule has been created if the system does *not* let you create a rule with the name
    /// (if it did, there would be no interface :-D).
    /// 
    /// Locales are defined in the <see cref="LibBrick.NameRegister"/>.
    /// </summary>
    public static class RuleNames {
        #region SYSTEM rules.

        /// <summary>
        /// Every constant in the Application, Calendar, Card, Print, PackageEditor and Selection
        /// groups is tagged Client. An assembly that uses one of these consts has its string baked
        /// in, so a changed value reaches that assembly only after it is rebuilt.
        /// </summary>
        [RuleScope(RuleScope.Client)]
        public const string SystemApplicationOpenSupportSession = "0.Application.OpenSupportSession";

        [RuleScope(RuleScope.Client)]
        public const string SystemApplicationSplashScreen = "0.Application.Splashscreen";

        [RuleScope(RuleScope.Client)]
        public const string SystemApplicationCreateCard = "0.Application.CreateCard";

        [RuleScope(RuleScope.Client)]
        public const string SystemApplicationExiting = "0.Application.Exiting";

        /// <summary>
        /// FunctionKey names exist for Application, Card, PackageEditor and Selection. Each is a
        /// separate string, and all four are client-scoped.
        /// </summary>
        [RuleScope(RuleScope.Client)]
        public const string SystemApplicationFunctionKey = "0.Application.FunctionKey";

        [RuleScope(RuleScope.Client)]
        public const string SystemApplicationShowCard = "0.Application.ShowCard";

        [RuleScope(RuleScope.Client)]
        public const string SystemApplicationShowSearch = "0.Application.ShowSearch";

        [RuleScope(RuleScope.Client)]
        public const string SystemApplicationStarted = "0.Application.Started";

        /// <summary>
        /// 0.Application.CustomButtons is distinct from 0.Card.Ribbon.CustomButtons and
        /// 0.Selection.Cad.CustomButton further down, even though the last segments look alike.
        /// </summary>
        [RuleScope(RuleScope.Client)]
        public const string SystemApplicationCustomButtons = "0.Application.CustomButtons";

        [RuleScope(RuleScope.Client)]
        public const string SystemApplicationAdminCommunication = "0.Application.AdminCommunication";

        [RuleScope(RuleScope.Client)]
        public const string SystemApplicationRibbonObjectGroupDisplay = "0.Application.RibbonObjectGroupDisplay";

        [RuleScope(RuleScope.Client)]
        public const string SystemCalendarAppointmentToolTip = "0.Calendar.AppointmentToolTip";

        [RuleScope(RuleScope.Client)]
        public const string SystemCalendarAppointmentSubject = "0.Calendar.AppointmentSubject";

        [RuleScope(RuleScope.Client)]
        public const string SystemCalendarAppointmentContent = "0.Calendar.AppointmentContent";

        [RuleScope(RuleScope.Client)]
        public const string SystemCalendarGroupHeaderToolTip = "0.Calendar.GroupHeaderToolTip";

        [RuleScope(RuleScope.Client)]
        public const string SystemCalendarShowObject = "0.Calendar.ShowObject";

        [RuleScope(RuleScope.Client)]
        public const string SystemCalendarShowAppointment = "0.Calendar.ShowAppointment";

        [RuleScope(RuleScope.Client)]
        public const string SystemCalendarDeleteAppointment = "0.Calendar.DeleteAppointment";

        [RuleScope(RuleScope.Client)]
        public const string SystemCalendarCreateAppointment = "0.Calendar.CreateAppointment";

        [RuleScope(RuleScope.Client)]
        public const string SystemCalendarUpdateAppointment = "0.Calendar.UpdateAppointment";

        [RuleScope(RuleScope.Client)]
        public const string SystemCalendarMoveAppointment = "0.Calendar.MoveAppointment";

        [RuleScope(RuleScope.Client)]
        public const string SystemCalendarLoadAppointments = "0.Calendar.LoadAppointments";

        [RuleScope(RuleScope.Client)]
        public const string SystemCardCreated = "0.Card.Created";

        [RuleScope(RuleScope.Client)]
        public const string SystemCardCreating = "0.Card.Creating";

        [RuleScope(RuleScope.Client)]
        public const string SystemCardDeleted = "0.Card.Deleted";

        [RuleScope(RuleScope.Client)]
        public const string SystemCardDeleting = "0.Card.Deleting";

        [RuleScope(RuleScope.Client)]
        public const string SystemCardEnablingRangeButton = "0.Card.EnablingRangeButton";

        /// <summary>
        /// The member name says Visible but the value says Showing. The constant supplies the
        /// string "0.Card.ShowingRangeButton", and the member name never appears in it.
        /// </summary>
        [RuleScope(RuleScope.Client)]
        public const string SystemCardVisibleRangeButton = "0.Card.ShowingRangeButton";

        /// <summary>
        /// The same mismatch applies to the tab button, whose value uses Showing while the member
        /// uses Visible.
        /// </summary>
        [RuleScope(RuleScope.Client)]
        public const string SystemCardVisibleTabButton = "0.Card.ShowingTabButton";

        [RuleScope(RuleScope.Client)]
        public const string SystemCardEnablingTabButton = "0.Card.EnablingTabButton";

        [RuleScope(RuleScope.Client)]
        public const string SystemCardEntered = "0.Card.Entered";

        [RuleScope(RuleScope.Client)]
        public const string SystemCardEntering = "0.Card.Entering";

        [RuleScope(RuleScope.Client)]
        public const string SystemCardFunctionKey = "0.Card.FunctionKey";

        [RuleScope(RuleScope.Client)]
        public const string SystemCardExiting = "0.Card.Exiting";

        [RuleScope(RuleScope.Client)]
        public const string SystemCardExited = "0.Card.Exited";

        [RuleScope(RuleScope.Client)]
        public const string SystemCardOpened = "0.Card.Opened";

        [RuleScope(RuleScope.Client)]
        public const string SystemCardOpening = "0.Card.Opening";

        [RuleScope(RuleScope.Client)]
        public const string SystemCardPrinted = "0.Card.Printed";

        [RuleScope(RuleScope.Client)]
        public const string SystemCardPrinting = "0.Card.Printing";

        [RuleScope(RuleScope.Client)]
        public const string SystemCardSaved = "0.Card.Saved";

        [RuleScope(RuleScope.Client)]
        public const string SystemCardSaving = "0.Card.Saving";

        [RuleScope(RuleScope.Client)]
        public const string SystemCardShowingTransFirstTime = "0.Card.ShowingTransFirstTime";

        [RuleScope(RuleScope.Client)]
        public const string SystemCardStacking = "0.Card.Stacking";

        [RuleScope(RuleScope.Client)]
        public const string SystemCardUnstacking = "0.Card.Unstacking";

        [RuleScope(RuleScope.Client)]
        public const string SystemCardUtransListChanged = "0.Card.UtransListChanged";

        [RuleScope(RuleScope.Client)]
        public const string SystemCardCardContextMenu = "0.Card.CardContextMenu";

        /// <summary>
        /// This fixed name has a per-card counterpart with a {0} segment, SystemMultiFieldChanged,
        /// further down. Both are client-scoped, and they never compare equal as strings.
        /// </summary>
        [RuleScope(RuleScope.Client)]
        public const string SystemCardFieldFieldChanged = "0.Card.Field.FieldChanged";

        [RuleScope(RuleScope.Client)]
        public const string SystemCardFieldFieldChanging = "0.Card.Field.FieldChanging";

        [RuleScope(RuleScope.Client)]
        public const string SystemCardFieldFieldLabelDoubleClicked = "0.Card.Field.FieldLabelDoubleClicked";

        /// <summary>
        /// FieldStates has the matching templated form SystemMultiFieldStates below, which inserts
        /// the card segment between Card and Field.
        /// </summary>
        [RuleScope(RuleScope.Client)]
        public const string SystemCardFieldFieldStates = "0.Card.Field.FieldStates";

        [RuleScope(RuleScope.Client)]
        public const string SystemCardFieldFieldValueDoubleClicked = "0.Card.Field.FieldValueDoubleClicked";

        [RuleScope(RuleScope.Client)]
        public const string SystemCardFieldOpenCatalogView = "0.Card.Field.OpenCatalogView";

        [RuleScope(RuleScope.Client)]
        public const string SystemCardFieldOpenCatalogWindow = "0.Card.Field.OpenCatalogWindow";

        [RuleScope(RuleScope.Client)]
        public const string SystemCardFieldOpenDefCat = "0.Card.Field.OpenDefCat";

        [RuleScope(RuleScope.Client)]
        public const string SystemCardFieldContextMenu = "0.Card.Field.FieldContextMenu";

        [RuleScope(RuleScope.Client)]
        public const string SystemCardHeaderUpdateHeader = "0.Card.Header.UpdateHeader";

        /// <summary>
        /// Each ribbon button has an Action name in this block and a Display name in the next block
        /// with the same last segment. For example, Cancel has "0.Card.Ribbon.Action.Cancel" and
        /// "0.Card.Ribbon.Display.Cancel", and the same holds for all eleven buttons.
        /// </summary>
        [RuleScope(RuleScope.Client)]
        public const string SystemCardRibbonActionCancel = "0.Card.Ribbon.Action.Cancel";

        [RuleScope(RuleScope.Client)]
        public const string SystemCardRibbonActionDelete = "0.Card.Ribbon.Action.Delete";

        [RuleScope(RuleScope.Client)]
        public const string SystemCardRibbonActionDeleteUTrans = "0.Card.Ribbon.Action.DeleteUTrans";

        [RuleScope(RuleScope.Client)]
        public const string SystemCardRibbonActionInsertUTrans = "0.Card.Ribbon.Action.InsertUTrans";

        [RuleScope(RuleScope.Client)]
        public const string SystemCardRibbonActionNew = "0.Card.Ribbon.Action.New";

        [RuleScope(RuleScope.Client)]
        public const string SystemCardRibbonActionNewSuccessor = "0.Card.Ribbon.Action.NewSuccessor";

        [RuleScope(RuleScope.Client)]
        public const string SystemCardRibbonActionNext = "0.Card.Ribbon.Action.Next";

        [RuleScope(RuleScope.Client)]
        public const string SystemCardRibbonActionPrev = "0.Card.Ribbon.Action.Prev";

        [RuleScope(RuleScope.Client)]
        public const string SystemCardRibbonActionPrint = "0.Card.Ribbon.Action.Print";

        [RuleScope(RuleScope.Client)]
        public const string SystemCardRibbonActionSave = "0.Card.Ribbon.Action.Save";

        [RuleScope(RuleScope.Client)]
        public const string SystemCardRibbonActionSeries = "0.Card.Ribbon.Action.Series";

        /// <summary>
        /// The Display block lists the same eleven buttons in the same order as the Action block
        /// above. Adding a button to one block without the other breaks that one-to-one pairing.
        /// </summary>
        [RuleScope(RuleScope.Client)]
        public const string SystemCardRibbonDisplayCancel = "0.Card.Ribbon.Display.Cancel";

        [RuleScope(RuleScope.Client)]
        public const string SystemCardRibbonDisplayDelete = "0.Card.Ribbon.Display.Delete";

        [RuleScope(RuleScope.Client)]
        public const string SystemCardRibbonDisplayDeleteUTrans = "0.Card.Ribbon.Display.DeleteUTrans";

        [RuleScope(RuleScope.Client)]
        public const string SystemCardRibbonDisplayInsertUTrans = "0.Card.Ribbon.Display.InsertUTrans";

        [RuleScope(RuleScope.Client)]
        public const string SystemCardRibbonDisplayNew = "0.Card.Ribbon.Display.New";

        [RuleScope(RuleScope.Client)]
        public const string SystemCardRibbonDisplayNewSuccessor = "0.Card.Ribbon.Display.NewSuccessor";

        [RuleScope(RuleScope.Client)]
        public const string SystemCardRibbonDisplayNext = "0.Card.Ribbon.Display.Next";

        [RuleScope(RuleScope.Client)]
        public const string SystemCardRibbonDisplayPrev = "0.Card.Ribbon.Display.Prev";

        [RuleScope(RuleScope.Client)]
        public const string SystemCardRibbonDisplayPrint = "0.Card.Ribbon.Display.Print";

        [RuleScope(RuleScope.Client)]
        public const string SystemCardRibbonDisplaySave = "0.Card.Ribbon.Display.Save";

        [RuleScope(RuleScope.Client)]
        public const string SystemCardRibbonDisplaySeries = "0.Card.Ribbon.Display.Series";

        /// <summary>
        /// StandardButtons and CustomButtons close the ribbon group and have no Action or Display
        /// twin.
        /// </summary>
        [RuleScope(RuleScope.Client)]
        public const string SystemCardRibbonStandardButtons = "0.Card.Ribbon.StandardButtons";

        [RuleScope(RuleScope.Client)]
        public const string SystemCardRibbonCustomButtons = "0.Card.Ribbon.CustomButtons";

        /// <summary>
        /// CatalogFilter is the only Data name tagged Both, and every other 0.Data constant that
        /// follows is Server-only.
        /// </summary>
        [RuleScope(RuleScope.Both)]
        public const string SystemDataCatalogFilter = "0.Data.CatalogFilter";

        [RuleScope(RuleScope.Server)]
        public const string SystemDataPrepareSave = "0.Data.PrepareSave";

        [RuleScope(RuleScope.Server)]
        public const string SystemDataPrepareDelete = "0.Data.PrepareDelete";

        [RuleScope(RuleScope.Server)]
        public const string SystemDataCommitting = "0.Data.Committing";

        [RuleScope(RuleScope.Server)]
        public const string SystemDataCreated = "0.Data.Created";

        [RuleScope(RuleScope.Server)]
        public const string SystemDataCreatedSuccessor = "0.Data.CreatedSuccessor";

        [RuleScope(RuleScope.Server)]
        public const string SystemDataCreating = "0.Data.Creating";

        [RuleScope(RuleScope.Server)]
        public const string SystemDataCheckRecord = "0.Data.CheckRecord";

        [RuleScope(RuleScope.Server)]
        public const string SystemDataCreatingSuccessor = "0.Data.CreatingSuccessor";

        [RuleScope(RuleScope.Server)]
        public const string SystemDataDeleted = "0.Data.Deleted";

        [RuleScope(RuleScope.Server)]
        public const string SystemDataDeleting = "0.Data.Deleting";

        [RuleScope(RuleScope.Server)]
        public const string SystemDataDrawnFields = "0.Data.DrawnFields";

        /// <summary>
        /// 0.Data.FieldChanging and 0.Data.FieldChanged are server-scoped, while
        /// 0.Card.Field.FieldChanging and 0.Card.Field.FieldChanged above are client-scoped. The
        /// full strings differ, so the names never collide.
        /// </summary>
        [RuleScope(RuleScope.Server)]
        public const string SystemDataFieldChanging = "0.Data.FieldChanging";

        [RuleScope(RuleScope.Server)]
        public const string SystemDataFieldChanged = "0.Data.FieldChanged";

        [RuleScope(RuleScope.Server)]
        public const string SystemDataMoved = "0.Data.Moved";

        [RuleScope(RuleScope.Server)]
        public const string SystemDataMoving = "0.Data.Moving";

        [RuleScope(RuleScope.Server)]
        public const string SystemDataSaved = "0.Data.Saved";

        [RuleScope(RuleScope.Server)]
        public const string SystemDataSaving = "0.Data.Saving";

        [RuleScope(RuleScope.Server)]
        public const string SystemDataUnlinked = "0.Data.Unlinked";

        [RuleScope(RuleScope.Server)]
        public const string SystemDataUnlinking = "0.Data.Unlinking";

        [RuleScope(RuleScope.Server)]
        public const string SystemDataUpdateSeriesElement = "0.Data.UpdateSeriesElement";

        [RuleScope(RuleScope.Server)]
        public const string SystemDataCurrencyConversion = "0.Data.CurrencyConversion";

        [RuleScope(RuleScope.Client)]
        public const string SystemPrintDefaultEMailSender = "0.Print.DefaultEMailSender";

        /// <summary>
        /// This is a composite format string. For example, string.Format(SystemMultiFieldChanged,
        /// "Order") yields "0.Card.Order.Field.FieldChanged". An argument that contains dots adds
        /// extra path segments, and text that is never formatted keeps the literal {0}.
        /// </summary>
        [RuleScope(RuleScope.Client)]
        public const string SystemMultiFieldChanged = "0.Card.{0}.Field.FieldChanged";

        [RuleScope(RuleScope.Client)]
        public const string SystemMultiFieldChanging = "0.Card.{0}.Field.FieldChanging";

        [RuleScope(RuleScope.Client)]
        public const string SystemMultiFieldStates = "0.Card.{0}.Field.FieldStates";

        [RuleScope(RuleScope.Client)]
        public const string SystemPackageEditorFunctionKey = "0.PackageEditor.FunctionKey";

        /// <summary>
        /// The Selection group reuses last segments from the card and application groups, such as
        /// FieldValueDoubleClicked, FunctionKey and OpenCatalogWindow, but under its own
        /// "0.Selection." prefix, so each one is a different name.
        /// </summary>
        [RuleScope(RuleScope.Client)]
        public const string SystemSelectionFieldValueDoubleClicked = "0.Selection.FieldValueDoubleClicked";

        [RuleScope(RuleScope.Client)]
        public const string SystemSelectionFunctionKey = "0.Selection.FunctionKey";

        [RuleScope(RuleScope.Client)]
        public const string SystemSelectionOpenCatalogWindow = "0.Selection.OpenCatalogWindow";

        /// <summary>
        /// The two CAD selection names are shaped differently: CustomButton sits one level deeper,
        /// under "Cad.", while CadEntityClicked is a single segment directly under Selection.
        /// </summary>
        [RuleScope(RuleScope.Client)]
        public const string SystemSelectionCadCustomButton = "0.Selection.Cad.CustomButton";

        [RuleScope(RuleScope.Client)]
        public const string SystemSelectionCadEntityClicked = "0.Selection.CadEntityClicked";

        [RuleScope(RuleScope.Client)]
        public const string SystemSelectionMonitorlistSelectionContextMenu = "0.Selection.Monitorlist.SelectionContextMenu";

        /// <summary>
        /// Every constant from here through the Security names is tagged Server. SnmpTrapReceived
        /// adds an extra "Snmp." segment under Server.
        /// </summary>
        [RuleScope(RuleScope.Server)]
        public const string SystemServerBeat = "0.Server.Beat";

        [RuleScope(RuleScope.Server)]
        public const string SystemServerStarted = "0.Server.Started";

        [RuleScope(RuleScope.Server)]
        public const string SystemServerStopping = "0.Server.Stopping";

        [RuleScope(RuleScope.Server)]
        public const string SystemServerSnmpTrapReceived = "0.Server.Snmp.TrapReceived";

        [RuleScope(RuleScope.Server)]
        public const string SystemSecurityAuthenticate = "0.Security.Authenticate";

        [RuleScope(RuleScope.Server)]
        public const string SystemSecuritySamlMapAuthenticate = "0.Security.SamlMapAuthenticate";

        #endregion <!-- SYSTEM RULE NAMES -->


        // 1032: DLL DmsLib
        [RuleScope(RuleScope.Client)]
        public const string DmsPreviewImage = "1032.Dms.PreviewImage";

        /// <summary>
        /// Called backgroundish while indexing root docs.
        /// </summary>
        [RuleScope(RuleScope.Both)]
        public const string DmsCheckMaxFileSize = "1032.Dms.CheckMaxFileSize";


        /// <summary>
        /// The Compact names sit outside the SYSTEM region but still use the "0." prefix and are
        /// all Server-scoped. The Web and Mobile variants of each differ only in the suffix of the
        /// last segment.
        /// </summary>
        [RuleScope(RuleScope.Server)]
        public const string CompactOverviewWeb = "0.Compact.OverviewWeb";

        [RuleScope(RuleScope.Server)]
        public const string CompactOverviewMobile = "0.Compact.OverviewMobile";

        [RuleScope(RuleScope.Server)]
        public const string CompactPageMenuWeb = "0.Compact.PageMenuWeb";

        [RuleScope(RuleScope.Server)]
        public const string CompactPageMenuMobile = "0.Compact.PageMenuMobile";
    }


    /// <summary>
    /// Control whether rule works on server-side or client-side.
    /// </summary>
    public enum RuleScope {
        /// <summary>
        /// Rule works only on server-side.
        /// </summary>
        Server,

        /// <summary>
        /// Rule works only on client-side.
        /// </summary>
        Client,

        /// <summary>
        /// Rule works on both sides.
        /// </summary>
        Both
    }
}
