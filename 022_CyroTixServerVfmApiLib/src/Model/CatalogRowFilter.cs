namespace CyroTix.Server.VfmApi.Lib.Model
{
    using CyroTix.Framework.Serialization;
    using System;
    /// <summary>
    /// Class for CatalogRowFilter for search
    /// </summary>
    [Serializable]
    [LanronoSerializableAttribute]
    public class CatalogRowFilter
    {
        /// <summary>
        /// Name of column to filter
        /// </summary>
        public string Column;

        /// <summary>
        /// Name of search text
        /// </summary>
        public string Search;
    }
}
