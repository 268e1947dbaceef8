/*
 * Extends the debug record snapshot for export with a tree of child records, a flag for including
 * DMS documents and a transaction string. Both constructors pass straight through to the matching
 * base overloads.
 */
using System; 
using System.Collections.Generic;

namespace CyroTix.Toolkit.DebugViewModels {
    /// <summary>
    /// Record used for export, with child records
    /// </summary>
    [Serializable]
    public class DebugStateTableExportViewModel : DebugIRecordViewModel {

        /// <summary>
        /// Children stays null under every constructor, so a leaf may carry a null list rather than
        /// an empty one.
        /// </summary>
        public DebugStateTableExportViewModel() {
        }

        public DebugStateTableExportViewModel(int tableNo, 
                                              string tableName, 
                                              string tabletype, 
                                              bool newDs, 
                                              bool changedDs, 
                                              bool todeleteDs, 
                                              bool deleted, 
                                              List<SerializableFieldValueList> fieldValues, 
                                              bool showOnlyGeneralInformations = false)
            : base(tableNo, tableName, tabletype, newDs, changedDs, todeleteDs, deleted, fieldValues, showOnlyGeneralInformations) {
        }

        /// <summary>
        /// Builds a summary-only record through the base, so ShowOnlyGeneralInformations is true
        /// and FieldValues is null.
        /// </summary>
        public DebugStateTableExportViewModel(int tableNo, 
                                              string tableName, 
                                              string tabletype)
            : base(tableNo, tableName, tabletype) {
        }

        /// <summary>
        /// Child records
        /// </summary>
        public List<DebugStateTableExportViewModel> Children { get; set; }

        /// <summary>
        /// Export DMS documents too
        /// </summary>
        public bool ExportDmsDocuments { get; set; }

        /// <summary>
        /// Transaction
        /// </summary>
        public string Transaction { get; set; }
    }
}
