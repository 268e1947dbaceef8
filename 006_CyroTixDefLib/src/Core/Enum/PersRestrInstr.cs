/*
 * Three modes, None (0), ByObject (1) and ByType (2).
 */
namespace CyroTix.DefLib.Core.Enum
{
    public enum PersRestrInstr
    {
        None = 0, ByObject = 1, ByType = 2
    }
}
