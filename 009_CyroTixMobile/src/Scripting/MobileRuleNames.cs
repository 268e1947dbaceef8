/*
 * Holds the rule identifiers that the mobile client fires for navigation, menus, custom buttons,
 * the overview, selection, cards, field events and the document view. All of them share the
 * "0.Mobile." prefix. MobileRules passes them to the rule runtime. CustomButton and CustomMenu are
 * format templates, while the other names are used exactly as written. The runtime matches scripts
 * to events by these strings, so changing a value here changes which scripts run.
 */
namespace CyroTix.Mobile.Scripting {
    public class MobileRuleNames {
        public const string GeneralCustomButton = "0.Mobile.Menu.CustomButtons";
        /// <summary>
        /// The {0} slot is filled with a page name through string.Format in MobileRules. For
        /// example, a page named "Card" gives "0.Mobile.Card.Menu.CustomButtons". That rule runs
        /// after GeneralCustomButton, so it is only the page-specific part.
        /// </summary>
        public const string CustomButton = "0.Mobile.{0}.Menu.CustomButtons";
        public const string GeneralCustomMenu = "0.Mobile.Menu.CustomMenu";
        /// <summary>
        /// Formatted the same way as CustomButton. A page named "Search" yields
        /// "0.Mobile.Search.Menu.CustomMenu", which is the same string as SearchMenu below.
        /// </summary>
        public const string CustomMenu = "0.Mobile.{0}.Menu.CustomMenu";

        public const string NavigationStarted = "0.Mobile.Started";
        public const string NavigationHomePage = "0.Mobile.HomePage";

        public const string OverviewOpening = "0.Mobile.Overview.Opening";
        public const string OverviewOpened = "0.Mobile.Overview.Opened";
        public const string CompactOverviewOpening = "0.Mobile.CompactOverview.Opening";
        public const string CompactOverviewOpened = "0.Mobile.CompactOverview.Opened";
        public const string OverviewMenu = "0.Mobile.Overview.Menu.CustomMenu";

        public const string SelectionCustomButtons = "0.Mobile.Selection.Menu.CustomButtons";

        public const string SelectionOpening = "0.Mobile.Selection.Opening";
        public const string SelectionOpened = "0.Mobile.Selection.Opened";
        public const string SelectionMenu = "0.Mobile.Selection.Menu.CustomMenu";

        public const string CardOpening = "0.Mobile.Card.Opening";
        public const string CardOpened = "0.Mobile.Card.Opened";
        public const string FieldChanged = "0.Mobile.Card.Field.FieldChanged";
        public const string FieldChanging = "0.Mobile.Card.Field.FieldChanging";
        public const string FieldStates = "0.Mobile.Card.Field.FieldStates";
        public const string DmsCustomButtons = "0.Mobile.DMS.Menu.CustomButtons";
        public const string DmsOpening = "0.Mobile.DMS.Opening";
        public const string DmsOpened = "0.Mobile.DMS.Opened";
        public const string DmsMenu = "0.Mobile.DMS.Menu.CustomMenu";

        /// <summary>
        /// The "Card" segment means this value equals what CustomMenu produces for a page named
        /// "Card".
        /// </summary>
        public const string HomeMenu = "0.Mobile.Card.Menu.CustomMenu";
        public const string GlobalSearchMenu = "0.Mobile.GlobalSearch.Menu.CustomMenu";
        public const string ServiceCoordinatorMenu = "0.Mobile.ServiceCoordinator.Menu.CustomMenu";
        public const string SearchMenu = "0.Mobile.Search.Menu.CustomMenu";
        public const string CardDetailsMenu = "0.Mobile.Info.Menu.CustomMenu";
        public const string CardSearchMenu = "0.Mobile.CardSearch.Menu.CustomMenu";
        public const string TransMenu = "0.Mobile.Trans.Menu.CustomMenu";
        public const string UtransMenu = "0.Mobile.Utrans.Menu.CustomMenu";
    }
}
