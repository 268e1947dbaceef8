/*
 * Serializable container that groups object, catalog, trans and UTrans tables, with every list
 * starting out empty.
 */
using System;
using System.Collections.Generic;

namespace CyroTix.Package.Package
{
    [Serializable]
    public class Tables
    {
        public Tables()
        {
            Objects = new List<ObjectTable>();
            Catalogs = new List<CatalogTable>();
            Transes = new List<TransTable>();
            UTranses = new List<UTransTable>();
        }

        public List<ObjectTable> Objects { get; set; }
        public List<CatalogTable> Catalogs { get; set; }
        public List<TransTable> Transes { get; set; }
        public List<UTransTable> UTranses { get; set; }

        /// <summary>
        /// True when at least one of the four lists has an entry; a null list counts as empty.
        /// </summary>
        public bool Any()
        {
            if (Objects != null && Objects.Count > 0) return true;
            if (Catalogs != null && Catalogs.Count > 0) return true;
            if (Transes != null && Transes.Count > 0) return true;
            if (UTranses != null && UTranses.Count > 0) return true;
            return false;
        }
    }
}
