/*
 * Serializable container for a list of ObjCatTable export tables.
 */
using System;
using System.Collections.Generic;

namespace CyroTix.Package.Package
{
    [Serializable]
    public class DemoDataConfig
    {
        public List<ObjCatTable> DataExportTables { get; set; }
    }
}
