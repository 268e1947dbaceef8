namespace CyroTix.Process.Lib.Api
{
    using System;
    using ZalroNor.APIDefinition.Attribute;
    using ZalroNor.Attr;
    using ZalroNor.Context;
    using CyroTix.BrickSDK1.Attr;
    using CyroTix.Process.Lib.Language.Impl;

    /// <summary>
    /// Selection functions with no user interface, grouped under the module name "SelectionApi".
    /// Argument pickers refer to the members of this module by that prefix, for example
    /// SelectionApi_SelectionPicker, which ShowSelection uses for its id. SelectionPicker is a
    /// custom literal that runs only on the server: the editor's flyout picker yields a selection
    /// Guid, which the script stores as a literal value. GetSelectionId resolves a selection by its
    /// name within a table. Passing 999999 as objCatDefFileNo addresses a universal selection
    /// instead of one tied to a single object or catalog. transDefFileNo is nullable and may be
    /// left out when the selection does not belong to a transaction.
    /// </summary>
    [APIModule("SelectionApi", "basic selection api functions (non gui)")]
    public interface IBaseSelectionApiScripting
    {
        /// <summary>
        /// Shows a selection picker as a flyout window.
        /// </summary>
        /// <param name="selectionName">The name of the selection</param>
        /// <returns>The SelectionId - a Guid</returns>
        [BrickDefinition(Control = BrickUiControl.BreadCrumbControl_SelectionPicker, Categories = new[] { "Modules.Selection" }, Scope = BrickScope.Server, Side = WebExecutionSide.Server)]
        [ApiFunction(InitFunction = typeof(FunctionCustomLiteral), DisplayName = "SelectionPicker", Description = "Returns the ID of a chosen Selection", DescriptionDe = "Auswahldialog zum Auswählen einer bestehenden Auswahl.", ReturnDescription = "Guid of Selection.", ReturnDescriptionDe = "Kennung der ausgewählten Auswahl.", IsCustomLiteral = true)]
        Guid SelectionPicker(IAppContext env,
                             [ArgInfo("selectionname", "Name of a Selection", "")]
                             String selectionName);

        /// <summary>
        /// Returns the guid of a selection based on a selection name and def. file number
        /// </summary>
        /// <param name="selectionName"> name of the selection</param>
        /// <param name="objCatDefFileNo">def file number of the table in which the selection is defined</param>
        /// <param name="transDefFileNo">def file number of the table in which the selection is defined</param>
        [ApiFunction(DisplayName = "GetSelectionId", Description = "Returns the ID of a selection by given DefFileNo and SelectionName", DescriptionDe = "Gibt die Kennung der Auswahl mit dem angegebenen Namen für das angegebene Objekt oder die angegebenen Bewegung.", ReturnDescription = "Guid of Selection.", ReturnDescriptionDe = "Kennung der ausgewählten Auswahl.")]
        Guid GetSelectionId(IAppContext env,
            [ArgInfo("selectionname", "Name of a Selection", "Name der Auswahl")]
            String selectionName,
            [ArgInfo("deffilenoobjcat", "DefFileNo of ObjCat or 999999 for Universal Selection", "DefFileNo des Objekts oder 999999 für Übergreifende Auswahl", "VFMAPI_SelectTblNo")]
            int objCatDefFileNo,
            [ArgInfo("deffilenotrans", "DefFileNo of Trans", "DefFileNo der Bewegung.", "VFMAPI_SelectTblNo", IsOptional = true)]
            int? transDefFileNo);
    }
}
