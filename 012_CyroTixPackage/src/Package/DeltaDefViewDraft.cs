using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using CyroTix.Toolkit.Lists;

namespace CyroTix.Package.Package
{
    /// <summary>
    /// Changes to one view table, keyed by TableNo. All collections start empty, not null.
    /// </summary>
    [Serializable]
    public class DeltaDefViewDraft
    {
        public DeltaDefViewDraft()
        {
            CardRanges = new SerializableSortedList<string, string>();
            CadRanges = new List<string>();
            ErbRanges = new List<Guid>();

            TransChilds = new SerializableSortedList<int, string>();
            UTransChilds = new SerializableSortedList<int, string>();

            CatalogFields = new SerializableSortedList<int, string>();
            OverviewFields = new SerializableSortedList<int, string>();
            OverviewTranses = new SerializableSortedList<int, string>();
            OverviewUTranses = new SerializableSortedList<int, string>();
            SelectionFields = new SerializableSortedList<int, string>();
            SelectionTranses = new SerializableSortedList<int, string>();
            SelectionUTranses = new SerializableSortedList<int, string>();
            SearchFields = new SerializableSortedList<int, string>();
            UtransTableFields = new SerializableSortedList<int, string>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeltaDefViewDraft"/> class.
        /// </summary>
        /// <param name="tableNo">The table no.</param>
        public DeltaDefViewDraft(int tableNo) : this()
        {
            TableNo = tableNo;
        }

        [XmlAttribute]
        public int TableNo { get; set; }

        /// <summary>
        /// Gets or sets the card ranges.
        /// </summary>
        /// <value>The card ranges.</value>
        public SerializableSortedList<string, string> CardRanges { get; set; }

        /// <summary>
        /// Gets or sets the cad ranges.
        /// </summary>
        /// <value>The cad ranges.</value>
        public List<string> CadRanges { get; set; }

        /// <summary>
        /// Gets or sets the erb ranges.
        /// </summary>
        /// <value>The erb ranges.</value>
        public List<Guid> ErbRanges { get; set; }

        /// <summary>
        /// Gets or sets the trans childs.
        /// </summary>
        /// <value>The trans childs.</value>
		public SerializableSortedList<int, string> TransChilds { get; set; }

        /// <summary>
        /// Gets or sets the u trans childs.
        /// </summary>
        /// <value>The u trans childs.</value>
        public SerializableSortedList<int, string> UTransChilds { get; set; }

        /// <summary>
        /// Gets or sets the catalogview fields.
        /// </summary>
        /// <value>The catalog fields.</value>
        public SerializableSortedList<int, string> CatalogFields { get; set; }

        /// <summary>
        /// Gets or sets the overview fields.
        /// </summary>
        /// <value>The overview fields.</value>       
        public SerializableSortedList<int, string> OverviewFields { get; set; }

        /// <summary>
        /// Gets or sets the  overview transs.
        /// </summary>
        /// <value>The  overview transs.</value>
        public SerializableSortedList<int, string> OverviewTranses { get; set; }

        /// <summary>
        /// Gets or sets the  overview u transs.
        /// </summary>
        /// <value>The  overview u transs.</value>
        public SerializableSortedList<int, string> OverviewUTranses { get; set; }

        /// <summary>
        /// Gets or sets the selection fields.
        /// </summary>
        /// <value>The selection fields.</value>
        public SerializableSortedList<int, string> SelectionFields { get; set; }

        /// <summary>
        /// Gets or sets the  selection transs.
        /// </summary>
        /// <value>The  selection transs.</value>
        public SerializableSortedList<int, string> SelectionTranses { get; set; }

        /// <summary>
        /// Gets or sets the  selection u transs.
        /// </summary>
        /// <value>The  selection u transs.</value>
        public SerializableSortedList<int, string> SelectionUTranses { get; set; }

        /// <summary>
        /// Gets or sets the search fields.
        /// </summary>
        /// <value>The search fields.</value>
        public SerializableSortedList<int, string> SearchFields { get; set; }

        /// <summary>
        /// Gets or sets the u trans table fields.
        /// </summary>
        /// <value>The u trans table fields.</value>
        public SerializableSortedList<int, string> UtransTableFields { get; set; }

        /// <summary>
        /// Determines whether any elements.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if any elements; otherwise, <c>false</c>.
        /// </returns>
        public bool Any()
        {
            // True if any range or field collection holds entries; null collections count as
            // empty. CadRanges is checked twice; this has no effect on the result.
            return (CadRanges != null && CadRanges.Count != 0
                    || CardRanges != null && CardRanges.Count() != 0
                    || CadRanges != null && CadRanges.Count != 0
                    || ErbRanges != null && ErbRanges.Count != 0
                    || CatalogFields != null && CatalogFields.Count() != 0
                    || OverviewFields != null && OverviewFields.Count() != 0
                    || OverviewTranses != null && OverviewTranses.Count() != 0
                    || OverviewUTranses != null && OverviewUTranses.Count() != 0
                    || SearchFields != null && SearchFields.Count() != 0
                    || SelectionFields != null && SelectionFields.Count() != 0
                    || UtransTableFields != null && UtransTableFields.Count() != 0
                    || SelectionTranses != null && SelectionTranses.Count() != 0
                    || SelectionUTranses != null && SelectionUTranses.Count() != 0
                    || TransChilds != null && TransChilds.Count() != 0
                    || UTransChilds != null && UTransChilds.Count() != 0
                );
        }
    }
}
