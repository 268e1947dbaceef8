/*
 * Lists image cache sizes: the square sizes use their edge length in pixels as the value, for
 * example Medium is 24, while Misc and Print use 1 and 2. Each value has a NameAttribute label.
 */
using CyroTix.Framework.Attributes;

namespace CyroTix.Shared.Controls.DrawingContext
{
    public enum ImageCacheSize
    {
        [NameAttribute("16x16")]
        Small = 16,
        [NameAttribute("24x24")]
        Medium = 24,
        [NameAttribute("32x32")]
        Large = 32,
        [NameAttribute("64x64")]
        Size64 = 64,
        [NameAttribute("96x96")]
        Size96 = 96,
        [NameAttribute("128x128")]
        Size128 = 128,
        [NameAttribute("Misc")]
        Misc = 1,
        [NameAttribute("Print")]
        Print = 2
    }
}
