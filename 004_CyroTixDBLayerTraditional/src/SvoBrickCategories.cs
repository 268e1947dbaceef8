namespace CyroTix.DBLayer.Traditional
{
    /// <summary>
    /// enthält alle Kategorien der Default bricks
    /// </summary>
    internal class SvoBrickCategories
    {
        /// <summary>
        /// alle supervisor optionen
        /// Unterkategorien:
        /// Basics.SupervisorOptions.Terms - Terminologien
        /// Basics.SupervisorOptions.TransNumberAssignment - Belegnummernkreise
        /// Basics.SupervisorOptions.Catalogs - Kataloge
        /// Basics.SupervisorOptions.Objects - Objekteitäten
        /// Basics.SupervisorOptions.Layout - Layout
        /// Basics.SupervisorOptions.Security - Sicherheit
        /// Basics.SupervisorOptions.SearchOptions - Suchoptionen
        /// Basics.SupervisorOptions.Selection - Selektionen auf das aktuelle Workspace
        /// </summary>
        public const string BasicsSupervisorOptions = "Basics.SupervisorOptions";

        /// <summary>
        /// Terminologien
        /// Unterkategorien:
        /// Basics.SupervisorOptions.Terms.General - Allgemein
        /// Basics.SupervisorOptions.Terms.Trans - Transaktionen
        /// Basics.SupervisorOptions.Terms.TransDates - Transaktionsdaten
        /// Basics.SupervisorOptions.Terms.TransTasks - Aufgaben
        /// </summary>
        public const string BasicsSupervisorOptionsTerms = "Basics.SupervisorOptions.Terms";

        /// <summary>
        /// Allgemein
        /// </summary>
        public const string BasicsSupervisorOptionsTermsGeneral = "Basics.SupervisorOptions.Terms.General";

        /// <summary>
        /// Transaktionen
        /// </summary>
        public const string BasicsSupervisorOptionsTermsTrans = "Basics.SupervisorOptions.Terms.Trans";

        /// <summary>
        /// Transaktionsdaten
        /// </summary>
        public const string BasicsSupervisorOptionsTermsTransDates = "Basics.SupervisorOptions.Terms.TransDates";

        /// <summary>
        /// Aufgaben
        /// </summary>
        public const string BasicsSupervisorOptionsTermsTransTasks = "Basics.SupervisorOptions.Terms.TransTasks";

        /// <summary>
        /// Objekte
        /// </summary>
        public const string BasicsSupervisorOptionsTermsObjects = "Basics.SupervisorOptions.Terms.Objects";
        
        /// <summary>
        /// Belegnummernkreise
        /// </summary>
        public const string BasicsSupervisorOptionsTransNumberAssignment = "Basics.SupervisorOptions.TransNumberAssignment";
        
        /// <summary>
        /// Kataloge
        /// </summary>
        public const string BasicsSupervisorOptionsCatalogs = "Basics.SupervisorOptions.Catalogs";

        /// <summary>
        /// Objektitäten
        /// </summary>
        public const string BasicsSupervisorOptionsObjects = "Basics.SupervisorOptions.Objects";

        /// <summary>
        /// Layout
        /// Unterkategorien:
        /// Basics.SupervisorOptions.Layout.Cards - Karteireiter
        /// </summary>
        public const string BasicsSupervisorOptionsLayout = "Basics.SupervisorOptions.Layout";

        /// <summary>
        /// Karteireiter
        /// </summary>
        public const string BasicsSupervisorOptionsLayoutCards = "Basics.SupervisorOptions.Layout.Cards";

        /// <summary>
        /// Sicherheit
        /// </summary>
        public const string BasicsSupervisorOptionsSecurity = "Basics.SupervisorOptions.Security";

        /// <summary>
        /// Suchoptionen
        /// </summary>
        public const string BasicsSupervisorOptionsSearchOptions = "Basics.SupervisorOptions.SearchOptions";

        /// <summary>
        /// Selektionen auf das aktuelle Workspace
        /// </summary>
        public const string BasicsSupervisorOptionsSelection = "Basics.SupervisorOptions.Selection";

        /// <summary>
        /// Datenwelt
        /// </summary>
        public const string BasicsSupervisorOptionsDataWorld = "Basics.SupervisorOptions.DataWorld";

    }
}
