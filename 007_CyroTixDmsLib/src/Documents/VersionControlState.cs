/*
 * Names version control states with explicit fixed numbers; None, at zero, is the default.
 */
namespace CyroTix.Dms.Lib.Documents
{
    public enum VersionControlState
    {
        None = 0,
        Committed = 1,
        CheckedOut = 2,
        Reverted = 3,
        RevertToRevision = 4,
        Published = 5,
        VersionNoChanged = 6
    }
}
