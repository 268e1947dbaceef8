/*
 * Horizontal placement options; Stretch comes before Right, so Right has the value 3.
 */
using CyroTix.DefLib.Core;

namespace CyroTix.DefLib.Common.Enum
{
    public enum HorizontalAlignment
    {
        Left,
        Center,
        Stretch,
        Right
    }
}
