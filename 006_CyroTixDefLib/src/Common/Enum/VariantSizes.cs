/*
 * Sizes in increasing order, from Collapsed (0) through Small and Medium to Large (3).
 */
using CyroTix.DefLib.Core;

namespace CyroTix.DefLib.Common.Enum
{
    public enum VariantSizes
    {
        [LocalizedDescription("3173#Kollabiert")]
        Collapsed,

        [LocalizedDescription("3174#Klein")]
        Small,

        [LocalizedDescription("3175#Mittel")]
        Medium,

        [LocalizedDescription("3176#Groß")]
        Large
    }
}
