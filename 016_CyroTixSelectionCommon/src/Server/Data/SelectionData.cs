namespace CyroTix.Selection.Common.Server.Data
{
    using System;
    using System.Linq;
    using System.Xml.Serialization;

    using JetBrains.Annotations;

    using CyroTix.MultiLang;
    using CyroTix.Selection.Common.Components;

    /// <summary>
    /// A selection which can have different filtersets and outputsets. Selects defined fields from a defined table structure
    /// </summary>
    [Serializable]
    public class SelectionData
    {
        /// <summary>
        /// This parameterless constructor is here for XML deserialization, which requires one.
        /// </summary>
        public SelectionData()
            : base()
        {
        }
    }
}
