/*
 * Export states with explicit numeric values, where Old is 0 and is therefore the default.
 */
namespace CyroTix.Process.Lib.Packages
{
    public enum ExportStatus
    {
        Old = 0,
        NotExported = 1,
        Exported = 2,
    }
}
