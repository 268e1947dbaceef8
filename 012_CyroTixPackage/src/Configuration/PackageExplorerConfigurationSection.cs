/*
 * Holds the package explorer's fixed wiring as plain data: named sets of XPath expressions, and
 * lists of assembly-qualified type names for tool windows, configuration tabs, an editor cache,
 * explorer tree nodes and debug-watch visualizers. Nothing in the class reads these values. Each
 * field is initialised once, when the type is first used, so every reader sees the same instances.
 * The types are named by strings, so the compiler checks none of them. Renaming, moving or
 * re-signing a listed type, or renaming its assembly, only fails once something resolves the
 * string at run time.
 */
using System;
using System.Collections.Generic;

namespace CyroTix.Package.Configuration
{
    /// <summary>
    /// A static class cannot be instantiated. Readonly fixes only each field's reference, not its
    /// contents. Code holding one of these fields can still add dictionary keys or overwrite array
    /// slots, and every later reader sees that change.
    /// </summary>
    public static class PackageExplorerConfigurationSection
    {
        /// <summary>
        /// Maps a search-set name to the XPath expressions to evaluate. Each expression starts with
        /// .// so it matches descendants anywhere below the context node, not only direct children.
        /// Keys use the dictionary's default case-sensitive comparer, so "text" is not found where
        /// "Text" is. For an unknown key the indexer throws KeyNotFoundException and TryGetValue
        /// returns false. "Text" contains the single "Bricks" expression plus three more element
        /// names.
        /// </summary>
        public static readonly Dictionary<string, string[]> SearchSets = new Dictionary<string, string[]>
        {
            {"Bricks", new[] {".//FunctionIdentifier"}},
            {"Text", new[] {".//FunctionIdentifier", ".//Description", ".//Summary", ".//RegionComment"}}
        };

        /// <summary>
        /// Each pair couples an assembly-qualified tool-window type name (Item1) with a lowercase
        /// identifier (Item2). Item1 uses the format Type.GetType accepts: full type name, assembly
        /// simple name, culture and public key token. All entries share neutral culture and one
        /// token, so a type moved into an assembly signed with another key needs its whole string
        /// changed. Tuple's Item1 and Item2 are read-only, so an entry can only be replaced as a
        /// whole, not edited in place.
        /// </summary>
        public static readonly Tuple<string, string>[] ToolWindowCollection =
        {
            new Tuple<string, string>("CyroTix.Package.Sidebar.PackageExplorerToolWindow, cyrotix.package.ui, Culture=neutral, PublicKeyToken=542f9b9a799e40ed", "packageeditor_package_toolwindow"),
            new Tuple<string, string>("CyroTix.Process.UI.ToolWindow.BrickCollectionToolWindow, cyrotix.process.ui, Culture=neutral, PublicKeyToken=542f9b9a799e40ed", "packageeditor_bricks_toolwindow"),
            new Tuple<string, string>("CyroTix.Package.Sidebar.DebugWatchToolWindow, cyrotix.package.ui, Culture=neutral, PublicKeyToken=542f9b9a799e40ed", "packageeditor_watch_toolwindow"),
            new Tuple<string, string>("CyroTix.Package.Sidebar.DebugMessageToolWindow, cyrotix.package.ui, Culture=neutral, PublicKeyToken=542f9b9a799e40ed", "packageeditor_output_toolwindow"),
            new Tuple<string, string>("CyroTix.Package.Sidebar.BreakpointCollectionToolWindow, cyrotix.package.ui, Culture=neutral, PublicKeyToken=542f9b9a799e40ed", "packageeditor_breakpoints"),
            new Tuple<string, string>("CyroTix.Package.Sidebar.SearchTextToolWindow, cyrotix.package.ui, Culture=neutral, PublicKeyToken=542f9b9a799e40ed", "packageeditor_search_toolwindow"),
            new Tuple<string, string>("CyroTix.Package.Sidebar.ScriptPropertiesToolWindow, cyrotix.package.ui, Culture=neutral, PublicKeyToken=542f9b9a799e40ed", "packageeditor_properties_toolwindow"),
            new Tuple<string, string>("CyroTix.Package.Sidebar.ScriptMinimapToolWindow, cyrotix.package.ui, Culture=neutral, PublicKeyToken=542f9b9a799e40ed", "packageeditor_minimap_toolwindow")
        };

        /// <summary>
        /// Assembly-qualified type names with no identifier beside them, drawn from several
        /// assemblies. Each of those assemblies must be loadable before its entry can be resolved.
        /// Type-name lookup is case-sensitive unless a caller asks otherwise, so every namespace
        /// and type name must match its declaration letter for letter.
        /// </summary>
        public static readonly string[] ConfigTabCollection =
        {
            "CyroTix.Import.Ui.Controls.PackageExplorerTree.ImportOptionsEditor, cyrotix.import.ui, Culture=neutral, PublicKeyToken=542f9b9a799e40ed",
            "CyroTix.Import.Ui.Controls.Editors.Package.SchemaEditor, cyrotix.import.ui, Culture=neutral, PublicKeyToken=542f9b9a799e40ed",
            "CyroTix.Svo.Ui.Creator.SvoDesignerForPackages, cyrotix.datamanagement.ui, Culture=neutral, PublicKeyToken=542f9b9a799e40ed",
            "CyroTix.Selection.Ui.PackageEditor.SelectionsTab, cyrotix.selection.ui, Culture=neutral, PublicKeyToken=542f9b9a799e40ed",
            "CyroTix.Selection.Ui.PackageEditor.ExportComponentsTab, cyrotix.selection.ui, Culture=neutral, PublicKeyToken=542f9b9a799e40ed",
            "CyroTix.Dashboard.Ui.PackageEditor.DashboardTab, cyrotix.dashboard.ui, Culture=neutral, PublicKeyToken=542f9b9a799e40ed",
            "Cyrotix.DataManagement.Ui.Module.Packages.ImportUpdateScriptEditorTab, cyrotix.datamanagement.ui, Culture=neutral, PublicKeyToken=542f9b9a799e40ed"
        };

        /// <summary>
        /// Holds the same eight type-name and identifier pairs as ToolWindowCollection, in the same
        /// order, but as separate array and tuple instances. Editing one field leaves the other as
        /// it was, so an entry added, removed or renamed in one has to be repeated in the other to
        /// keep them matching.
        /// </summary>
        public static readonly Tuple<string, string>[] ItemCollection =
        {
            new Tuple<string, string>("CyroTix.Package.Sidebar.PackageExplorerToolWindow, cyrotix.package.ui, Culture=neutral, PublicKeyToken=542f9b9a799e40ed", "packageeditor_package_toolwindow"),
            new Tuple<string, string>("CyroTix.Process.UI.ToolWindow.BrickCollectionToolWindow, cyrotix.process.ui, Culture=neutral, PublicKeyToken=542f9b9a799e40ed", "packageeditor_bricks_toolwindow"),
            new Tuple<string, string>("CyroTix.Package.Sidebar.DebugWatchToolWindow, cyrotix.package.ui, Culture=neutral, PublicKeyToken=542f9b9a799e40ed", "packageeditor_watch_toolwindow"),
            new Tuple<string, string>("CyroTix.Package.Sidebar.DebugMessageToolWindow, cyrotix.package.ui, Culture=neutral, PublicKeyToken=542f9b9a799e40ed", "packageeditor_output_toolwindow"),
            new Tuple<string, string>("CyroTix.Package.Sidebar.BreakpointCollectionToolWindow, cyrotix.package.ui, Culture=neutral, PublicKeyToken=542f9b9a799e40ed", "packageeditor_breakpoints"),
            new Tuple<string, string>("CyroTix.Package.Sidebar.SearchTextToolWindow, cyrotix.package.ui, Culture=neutral, PublicKeyToken=542f9b9a799e40ed", "packageeditor_search_toolwindow"),
            new Tuple<string, string>("CyroTix.Package.Sidebar.ScriptPropertiesToolWindow, cyrotix.package.ui, Culture=neutral, PublicKeyToken=542f9b9a799e40ed", "packageeditor_properties_toolwindow"),
            new Tuple<string, string>("CyroTix.Package.Sidebar.ScriptMinimapToolWindow, cyrotix.package.ui, Culture=neutral, PublicKeyToken=542f9b9a799e40ed", "packageeditor_minimap_toolwindow")
        };

        /// <summary>
        /// Holds a single assembly-qualified type name. Because the field is an array, more entries
        /// can be added without changing the type that readers see.
        /// </summary>
        public static readonly string[] EditorCacheCollection =
        {
            "CyroTix.Process.UI.ToolWindow.PackageExplorerTree.PackageExplorerProcessCache, cyrotix.process.ui, Culture=neutral, PublicKeyToken=542f9b9a799e40ed"
        };

        /// <summary>
        /// Four assembly-qualified view-model type names from two assemblies. The array's order is
        /// the only ordering the field carries, so reordering the entries changes what any
        /// order-dependent reader gets.
        /// </summary>
        public static readonly string[] PackageExplorerNodes =
        {
            "CyroTix.Process.UI.ToolWindow.PackageExplorerTree.PackageMainScriptFolderViewModel, cyrotix.process.ui, Culture=neutral, PublicKeyToken=542f9b9a799e40ed",
            "CyroTix.Package.PackageImages.ViewModel.ImagesMainViewModel, cyrotix.package.ui, Culture=neutral, PublicKeyToken=542f9b9a799e40ed",
            "CyroTix.Package.PackageResources.ViewModel.ResourceViewModel, cyrotix.package.ui, Culture=neutral, PublicKeyToken=542f9b9a799e40ed",
            "CyroTix.Package.Web.ViewModel.WebFilesFolderViewModel, cyrotix.package.ui, Culture=neutral, PublicKeyToken=542f9b9a799e40ed"
        };

        /// <summary>
        /// Maps the type of a watched value to a visualizer type. Item1 is a namespace-qualified
        /// name with no assembly part, which suits comparison with Type.FullName. Passed alone to
        /// Type.GetType, it would be searched for only in the calling assembly and mscorlib. Item2
        /// is assembly-qualified. The pairs sit in an array rather than a dictionary, so nothing
        /// prevents two pairs from sharing an Item1. Finding a match is a linear scan: the last
        /// entry needs all 26 compared.
        /// </summary>
        public static readonly Tuple<string, string>[] DebugWatchToolWindowVisualizersCollection =
        {
            new Tuple<string, string>("CyroTix.DBLayer.Traditional.Utils.SqlString", "CyroTix.Toolkit.GUI.DebugVisualizer.SqlStringDebugVisualizer, cyrotix.toolkitgui, Culture=neutral, PublicKeyToken=542f9b9a799e40ed" ) ,
            new Tuple<string, string>("CyroTix.Toolkit.DebugViewModels.DebugIRecordViewModel", "CyroTix.Card.Ui.DebugVisualizer.RecordDebugVisualizer, cyrotix.card, Culture=neutral, PublicKeyToken=542f9b9a799e40ed" ) ,
            new Tuple<string, string>("CyroTix.Toolkit.DebugViewModels.DebugStateTableExportViewModel", "CyroTix.Card.Ui.DebugVisualizer.StateTableExportDebugVisualizer, cyrotix.card, Culture=neutral, PublicKeyToken=542f9b9a799e40ed" ) ,
            new Tuple<string, string>("CyroTix.Toolkit.DebugViewModels.DebugStateTableImportViewModel", "CyroTix.Card.Ui.DebugVisualizer.StateTableImportDebugVisualizer, cyrotix.card, Culture=neutral, PublicKeyToken=542f9b9a799e40ed" ) ,
            new Tuple<string, string>("CyroTix.Toolkit.Exceptions.SysError", "CyroTix.Toolkit.GUI.DebugVisualizer.SysErrorDebugVisualizer, cyrotix.toolkitgui, Culture=neutral, PublicKeyToken=542f9b9a799e40ed" ) ,
            new Tuple<string, string>("CyroTix.Toolkit.DebugViewModels.DebugLhCommandButtonViewModel", "CyroTix.Toolkit.GUI.DebugVisualizer.LhCommandButtonDebugVisualizer, cyrotix.toolkitgui, Culture=neutral, PublicKeyToken=542f9b9a799e40ed" ) ,
            new Tuple<string, string>("CyroTix.Server.Configuration.Lib.Editors.TermEntry", "CyroTix.Svo.Ui.DebugVisualizer.TermEntryDebugVisualizer, cyrotix.datamanagement.ui, Culture=neutral, PublicKeyToken=542f9b9a799e40ed" ) ,
            new Tuple<string, string>("CyroTix.DBLayer.Traditional.Invoice.InvoiceLineItem", "CyroTix.Card.Ui.DebugVisualizer.InvoiceLineItemDebugVisualizer, cyrotix.card, Culture=neutral, PublicKeyToken=542f9b9a799e40ed" ) ,
            new Tuple<string, string>("CyroTix.Toolkit.DebugViewModels.DebugPeriodicUpdateElementViewModel", "CyroTix.Toolkit.GUI.DebugVisualizer.PeriodicUpdateElementDebugVisualizer, cyrotix.toolkitgui, Culture=neutral, PublicKeyToken=542f9b9a799e40ed" ) ,
            new Tuple<string, string>("CyroTix.Toolkit.Exceptions.RuleException", "CyroTix.Toolkit.GUI.DebugVisualizer.RuleExceptionDebugVisualizer, cyrotix.toolkitgui, Culture=neutral, PublicKeyToken=542f9b9a799e40ed" ) ,
            new Tuple<string, string>("CyroTix.Toolkit.DebugViewModels.DebugDefCatViewModel", "CyroTix.Card.Ui.DebugVisualizer.DefCatDebugVisualizer, cyrotix.card, Culture=neutral, PublicKeyToken=542f9b9a799e40ed" ) ,
            new Tuple<string, string>("CyroTix.Process.Lib.Wrapper.LhDataTable", "CyroTix.Package.Sidebar.DebugVisualizers.LhDataTableDebugVisualizer, cyrotix.package.ui, Culture=neutral, PublicKeyToken=542f9b9a799e40ed" ) ,
            new Tuple<string, string>("CyroTix.Toolkit.LhColors.ColorWrapper", "CyroTix.Package.Sidebar.DebugVisualizers.MediaColorDebugVisualizer, cyrotix.package.ui, Culture=neutral, PublicKeyToken=542f9b9a799e40ed" ) ,
            new Tuple<string, string>("CyroTix.Toolkit.DebugViewModels.DebugChangeRangeViewModel", "CyroTix.Card.Ui.DebugVisualizer.ChangeRangeDebugVisualizer, cyrotix.card, Culture=neutral, PublicKeyToken=542f9b9a799e40ed" ) ,
            new Tuple<string, string>("CyroTix.Toolkit.DebugViewModels.DebugFieldValueWithBeforeValueViewModel", "CyroTix.Card.Ui.DebugVisualizer.FieldValueWithBevoreValueDebugVisualizer, cyrotix.card, Culture=neutral, PublicKeyToken=542f9b9a799e40ed" ) ,
            new Tuple<string, string>("CyroTix.Toolkit.DebugViewModels.DebugChangeViewModel", "CyroTix.Card.Ui.DebugVisualizer.ChangeDebugVisualizer, cyrotix.card, Culture=neutral, PublicKeyToken=542f9b9a799e40ed" ) ,
            new Tuple<string, string>("CyroTix.Toolkit.DebugViewModels.DebugFieldCheckMessageViewModel", "CyroTix.Card.Ui.DebugVisualizer.FieldCheckMessageDebugVisualizer, cyrotix.card, Culture=neutral, PublicKeyToken=542f9b9a799e40ed" ) ,
            new Tuple<string, string>("CyroTix.Toolkit.DebugViewModels.DebugCardStackViewModel", "CyroTix.Card.Ui.DebugVisualizer.CardStackDebugVisualizer, cyrotix.card, Culture=neutral, PublicKeyToken=542f9b9a799e40ed" ) ,
            new Tuple<string, string>("CyroTix.Package.Package.Config", "CyroTix.Package.Sidebar.DebugVisualizers.PackageConfigDebugVisualizer, cyrotix.package.ui, Culture=neutral, PublicKeyToken=542f9b9a799e40ed" ) ,
            new Tuple<string, string>("CyroTix.Vfm.Common.Types.SeriesDates", "CyroTix.Toolkit.GUI.DebugVisualizer.SeriesDatesDebugVisualizer, cyrotix.toolkitgui, Culture=neutral, PublicKeyToken=542f9b9a799e40ed" ) ,
            new Tuple<string, string>("CyroTix.Toolkit.DebugViewModels.DebugDateSeriesDefinitionViewModel", "CyroTix.Toolkit.GUI.DebugVisualizer.DateSeriesObjectDebugVisualizer, cyrotix.toolkitgui, Culture=neutral, PublicKeyToken=542f9b9a799e40ed" ) ,
            new Tuple<string, string>("CyroTix.Toolkit.DebugViewModels.DebugDataRowViewModel", "CyroTix.Toolkit.GUI.DebugVisualizer.DataRowDebugVisualizer, cyrotix.toolkitgui, Culture=neutral, PublicKeyToken=542f9b9a799e40ed" ) ,
            new Tuple<string, string>("CyroTix.Toolkit.GUI.DebugViewModels.ComponentDebugViewModel", "CyroTix.Toolkit.GUI.DebugVisualizer.ComponentDebugVisualizer, cyrotix.toolkitgui, Culture=neutral, PublicKeyToken=542f9b9a799e40ed" ) ,
            new Tuple<string, string>("CyroTix.Toolkit.GUI.DebugViewModels.SelectionFieldDebugViewModel", "CyroTix.Toolkit.GUI.DebugVisualizer.SelectionFieldDebugVisualizer, cyrotix.toolkitgui, Culture=neutral, PublicKeyToken=542f9b9a799e40ed" ) ,
            new Tuple<string, string>("CyroTix.Toolkit.GUI.DebugViewModels.SelectionFilterDebugViewModel", "CyroTix.Toolkit.GUI.DebugVisualizer.SelectionFilterDebugVisualizer, cyrotix.toolkitgui, Culture=neutral, PublicKeyToken=542f9b9a799e40ed" ) ,
            new Tuple<string, string>("CyroTix.Toolkit.GUI.DebugViewModels.SelectionFilterListDebugViewModel", "CyroTix.Toolkit.GUI.DebugVisualizer.SelectionFilterListDebugVisualizer, cyrotix.toolkitgui, Culture=neutral, PublicKeyToken=542f9b9a799e40ed" )
        };
    }
}
