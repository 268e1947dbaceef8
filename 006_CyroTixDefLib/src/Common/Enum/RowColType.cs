/*
 * Three kinds of row or column, Normal, Auto and Asterix, numbered 0 to 2.
 */
using CyroTix.Framework.Serialization;

namespace CyroTix.DefLib.Common.Enum
{
    [LanronoSerializable]
    public enum RowColType
    {
        Normal,
        Auto,
        Asterix,
    }
}
