/*
 * Vertical placement: Top (0), Middle (1), Bottom (2).
 */
using CyroTix.DefLib.Core;

namespace CyroTix.DefLib.Common.Enum
{
    public enum VerticalAlignment
    {
        Top, Middle, Bottom
    }
}
