/*
 * Chooses whether transactions come from the object itself (Self, 0) or from its type catalog
 * (TypeCatalog, 1).
 */
using CyroTix.DefLib.Core;

namespace CyroTix.DefLib.Common.Enum
{
    public enum TransFromTypeCatalogMode
    {
        [LocalizedDescription("3168#Vom Objekt")]
        Self = 0,

        [LocalizedDescription("3169#Vom Typenkatalog")]
        TypeCatalog
    }
}
