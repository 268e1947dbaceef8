/*
 * Content kinds for a drawn field, String (0) through email (6).
 */
using CyroTix.Framework.Serialization;

namespace CyroTix.DefLib.Core.Enum
{
    [LanronoSerializable]
    public enum DrawnFieldType
    {
        String,
        Image,
        Date,
        Time,
        Currency,
        Url,
        email,
    }
}
