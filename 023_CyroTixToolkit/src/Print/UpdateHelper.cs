/*
 * Returns a fixed list of SQL Server UPDATE statements that move T_SELECTION_OUTPUTSET rows to the
 * renamed output types. They change both the OUTPUTTYPEID column and the XML in SETTINGS. The
 * order matters when the statements are run in list order. The id renames come first, so the later
 * statements, which filter on the new ids, also reach the migrated rows. SavedFolder is filled
 * from SavedPtah before SavedPtah is deleted. Each statement filters so that running the list
 * again changes nothing more.
 */
using System.Collections.Generic;

namespace CyroTix.Toolkit.Print
{
    public static class UpdateHelper
    {

        public static List<string> GetUpdateOutputTypeSettingsStatements()
        {
            List<string> result = new List<string>();

            // Each rename matches only the old id, so rows already migrated are left alone.
            result.Add("UPDATE T_SELECTION_OUTPUTSET SET OUTPUTTYPEID = 'CyroTix.Print.Common.OutputTypePrintListSettings, cyrotix.print.common' WHERE OUTPUTTYPEID = 'CyroTix.Print.Common.OutputTypePrintSettings, cyrotix.print.common'");
            result.Add("UPDATE T_SELECTION_OUTPUTSET SET OUTPUTTYPEID = 'CyroTix.Print.Common.OutputTypePrintCardSettings, cyrotix.print.common' WHERE OUTPUTTYPEID = 'CyroTix.Print.Common.OutputTypeKarteiSettings, cyrotix.print.common'");
            result.Add("UPDATE T_SELECTION_OUTPUTSET SET OUTPUTTYPEID = 'CyroTix.Print.Common.OutputTypePrintLabelSettings, cyrotix.print.common' WHERE OUTPUTTYPEID = 'CyroTix.Print.Common.OutputTypeLabelSettings, cyrotix.print.common'");

            // modify() replaces the xsi:type attribute of the root OutputTypeSettings element, and
            // value() reads that attribute as text for the filter.
            result.Add("UPDATE T_SELECTION_OUTPUTSET SET SETTINGS.modify('replace value of (/OutputTypeSettings/@xsi:type)[1] with \"OutputTypePrintListSettings\"') WHERE SETTINGS.value('(/OutputTypeSettings/@xsi:type)[1]','nvarchar(max)') = 'OutputTypePrintSettings'");
            result.Add("UPDATE T_SELECTION_OUTPUTSET SET SETTINGS.modify('replace value of (/OutputTypeSettings/@xsi:type)[1] with \"OutputTypePrintCardSettings\"') WHERE SETTINGS.value('(/OutputTypeSettings/@xsi:type)[1]','nvarchar(max)') = 'OutputTypeKarteiSettings'");
            result.Add("UPDATE T_SELECTION_OUTPUTSET SET SETTINGS.modify('replace value of (/OutputTypeSettings/@xsi:type)[1] with \"OutputTypePrintLabelSettings\"') WHERE SETTINGS.value('(/OutputTypeSettings/@xsi:type)[1]','nvarchar(max)') = 'OutputTypeLabelSettings'");

            // Copies the SavedPtah text into a new SavedFolder element as the root's first child.
            // The exist() = 0 guard keeps a second run from adding another SavedFolder. Label
            // settings are not given this copy.
            result.Add("UPDATE T_SELECTION_OUTPUTSET SET SETTINGS.modify('insert <SavedFolder>{(/OutputTypeSettings/SavedPtah/text())}</SavedFolder> as first into /OutputTypeSettings[1]') WHERE OUTPUTTYPEID = 'CyroTix.Print.Common.OutputTypePrintListSettings, cyrotix.print.common' AND SETTINGS.exist('/OutputTypeSettings/SavedFolder') = 0");
            result.Add("UPDATE T_SELECTION_OUTPUTSET SET SETTINGS.modify('insert <SavedFolder>{(/OutputTypeSettings/SavedPtah/text())}</SavedFolder> as first into /OutputTypeSettings[1]') WHERE OUTPUTTYPEID = 'CyroTix.Print.Common.OutputTypePrintCardSettings, cyrotix.print.common' AND SETTINGS.exist('/OutputTypeSettings/SavedFolder') = 0");

            // These deletes must come after the two inserts above, which read SavedPtah.
            result.Add("UPDATE T_SELECTION_OUTPUTSET SET SETTINGS.modify('delete /OutputTypeSettings/SavedPtah') WHERE OUTPUTTYPEID = 'CyroTix.Print.Common.OutputTypePrintCardSettings, cyrotix.print.common'");
            result.Add("UPDATE T_SELECTION_OUTPUTSET SET SETTINGS.modify('delete /OutputTypeSettings/SavedPtah') WHERE OUTPUTTYPEID = 'CyroTix.Print.Common.OutputTypePrintListSettings, cyrotix.print.common'");

            // UsePrinterWithTemplet is removed from all three new output types.
            result.Add("UPDATE T_SELECTION_OUTPUTSET SET SETTINGS.modify('delete /OutputTypeSettings/UsePrinterWithTemplet') WHERE OUTPUTTYPEID = 'CyroTix.Print.Common.OutputTypePrintCardSettings, cyrotix.print.common'");
            result.Add("UPDATE T_SELECTION_OUTPUTSET SET SETTINGS.modify('delete /OutputTypeSettings/UsePrinterWithTemplet') WHERE OUTPUTTYPEID = 'CyroTix.Print.Common.OutputTypePrintListSettings, cyrotix.print.common'");
            result.Add("UPDATE T_SELECTION_OUTPUTSET SET SETTINGS.modify('delete /OutputTypeSettings/UsePrinterWithTemplet') WHERE OUTPUTTYPEID = 'CyroTix.Print.Common.OutputTypePrintLabelSettings, cyrotix.print.common'");

            return result;
        }
    }
}
