namespace CyroTix.Selection.Common.Server.Data
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Serialization;

    using JetBrains.Annotations;

    using CyroTix.MultiLang;
    using CyroTix.Selection.Common.Components;

    /// <summary>
    /// A selection which can have different filtersets and outputsets. Selects defined fields from a defined table structure
    /// </summary>
    [Serializable]
    public class SelectionData : ComponentDataAdapter<SelectionData>
    {
        /// <summary>
        /// This parameterless constructor is here for XML deserialization, which requires one.
        /// </summary>
        public SelectionData()
            : base()
        {
        }

        /// <summary>
        /// The selected fields of the selection's tables in column order, each as its UniqueLhFieldIdentifier
        /// ("main_0_trans_0_0_fid").
        /// </summary>
        public List<string> Fields { get; set; }

        public override MultiLangString NameOfDefaultComponent => null;

        public override bool Equals(object obj)
        {
            var other = obj as SelectionData;
            return other != null && this.EqualsBase(other)
                   && (this.Fields ?? new List<string>()).SequenceEqual(other.Fields ?? new List<string>());
        }

        public override int GetHashCode()
        {
            return (this.Fields ?? new List<string>()).Aggregate(this.GetHashCodeBase(), (current, field) => current ^ field.GetHashCode());
        }
    }
}
