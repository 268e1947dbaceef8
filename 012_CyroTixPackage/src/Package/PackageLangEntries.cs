/*
 * Serializable wrapper around a list of PackageLangEntry items; the list starts out null.
 */
using System;
using System.Collections.Generic;
using CyroTix.Package.Helper;

namespace CyroTix.Package.Package
{
    [Serializable]
    public class PackageLangEntries
    {
        public List<PackageLangEntry> LangEntries { get; set; }
    }
}
