namespace CyroTix.Server.VfmApi.Lib.Model
{
    using CyroTix.Framework.Serialization;
    using System;

    /// <summary>
    /// Class for returning Global Search results
    /// </summary>
    [Serializable]
    [LanronoSerializableAttribute]
    public sealed class GlobalSearchResult
    {
        /// <summary>
        /// Search result as datatable surrogate
        /// </summary>
        public CyroTix.Toolkit.Serialization.DataTableSurrogate Result;

        /// <summary>
        /// If true, additional data has to be fetched and reloaded to display more hits lateron.
        /// </summary>
        public bool AdditionalData;
    }
}
