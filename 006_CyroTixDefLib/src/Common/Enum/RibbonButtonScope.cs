/*
 * Ribbon button target: the defining card (0) or the current card (1).
 */
using CyroTix.DefLib.Core;

namespace CyroTix.DefLib.Common.Enum
{
    public enum RibbonButtonScope
    {
        [LocalizedDescription("3166#Definierende Karte")]
        SpecifyingCard,
        [LocalizedDescription("3167#Aktuelle Karte")]
        CurrentCard
    }
}
