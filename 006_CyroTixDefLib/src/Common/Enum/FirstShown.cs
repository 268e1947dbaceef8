/*
 * Two-valued choice, First (0) or Last (1), marked LanronoSerializable.
 */
using CyroTix.Framework.Serialization;

namespace CyroTix.DefLib.Common.Enum
{
    [LanronoSerializable]
    public enum FirstShown
    {
        First, Last
    }
}
