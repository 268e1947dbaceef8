namespace CyroTix.Selection.Common.Server.Data
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Serialization;

    using CyroTix.MultiLang;
    using CyroTix.Selection.Common.Components;
    using CyroTix.Selection.Common.Components.Impl;

    /// <summary>
    /// A set of filters. The set can be applied on a selection. Only selections which match all filters will be in the result.
    /// </summary>
    [Serializable]
    public class FiltersetData : ComponentDataAdapter<FiltersetData>
    {
        /// <summary>
        /// Gets or sets the list of filters, in this filterset
        /// </summary>
        public List<FilterData> Filterlist { get; set; }

        public ClientSelectorOptions ClientSelectorOption { get; set; }

        public int ClientId { get; set; }

        public string ClientGroupId { get; set; }

        public FiltersetData()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FiltersetData"/> class.
        /// </summary>
        /// <param name="id">
        /// The id.
        /// </param>
        /// <param name="name">
        /// The name.
        /// </param>
        /// <param name="isStandardComponent">
        /// The is standard component.
        /// </param>
        /// <param name="selectionComponentTypeInfo">
        /// The selection component type info.
        /// </param>
        /// <param name="dynamic"></param>
        /// <param name="packageId"></param>
        public FiltersetData(Guid id, MultiLangString name, bool isStandardComponent, SelectionComponentTypeInfo selectionComponentTypeInfo, bool dynamic, int? packageId)
            : base(id, name, isStandardComponent, selectionComponentTypeInfo, dynamic, packageId)
        {
        }

        public FiltersetData(Guid id)
            : base(id)
        {
        }

        public override bool Equals(object obj)
        {
            var other = obj as FiltersetData;
            var equals = other != null && this.EqualsBase(other);
            // The filters are compared in order by position, so the same filters in a different
            // order are not equal. Filterlist must be non-null on both sides.
            equals = equals && this.Filterlist.Count == other.Filterlist.Count;
            
            if (equals)
            {
                for (var x = 0; x < this.Filterlist.Count; x++)
                {
                    equals = equals && this.Filterlist[x].Equals(other.Filterlist[x]);
                }
            }
            
            return equals;
        }

        public override int GetHashCode()
        {
            // XOR aggregation ignores order, so reordered lists hash the same. This stays
            // consistent with Equals, which only requires equal lists to hash alike.
            var result = this.GetHashCodeBase();

            return this.Filterlist.Aggregate(result, (current, data) => current ^ data.GetHashCode());
        }

        public override int GetPackageHashcode()
        {
            var result = this.GetHashCodeBase();
            // The package hash uses each filter's package hash, which leaves out filter Ids.
            // Copies of a filterset with fresh filter Ids therefore still match here.
            result = this.Filterlist.Aggregate(result, (current, data) => current ^ data.GetPackageHashcode());
            return result;
        }

        public override MultiLangString NameOfDefaultComponent => null; 
    }
}
