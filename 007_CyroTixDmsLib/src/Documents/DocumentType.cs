/*
 * Distinguishes document kinds; Empty, at zero, is the default value.
 */
namespace CyroTix.Dms.Lib.Documents
{
    public enum DocumentType
    {
        Empty = 0,
        DMS = 1,
        Hyperlink = 2
    }
}
