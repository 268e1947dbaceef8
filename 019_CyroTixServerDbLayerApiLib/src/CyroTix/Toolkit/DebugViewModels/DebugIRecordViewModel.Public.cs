/*
 * Serializable snapshot of one record for debug views: table number, name and type, state flags
 * for new, changed, marked-to-delete and deleted, and optional field values. The two constructors
 * decide how much is filled. The full one sets everything, while the three-argument one records
 * only the table identity and sets ShowOnlyGeneralInformations, leaving the flags false and
 * FieldValues null.
 */
using System; 
using System.Collections.Generic;
using CyroTix.Framework.Session;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Toolkit;
using CyroTix.Framework.Logging;
using CyroTix.DefLib.Core;
using CyroTix.DefLib.Access.BusinessServices;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;

namespace CyroTix.Toolkit.DebugViewModels {
    /// <summary>
    /// Debug IRecord data Object used for changes
    /// </summary>
    [Serializable]
    public class DebugIRecordViewModel : IDebugViewModel {

        /// <summary>
        /// Leaves all flags false, the strings and FieldValues null, and
        /// ShowOnlyGeneralInformations false.
        /// </summary>
        public DebugIRecordViewModel() {
        }

        /// <summary>
        /// The optional showOnlyGeneralInformations defaults to false, so callers of this overload
        /// get full detail unless they pass true.
        /// </summary>
        public DebugIRecordViewModel(int tableNo, 
                                     string tableName, 
                                     string tabletype, 
                                     bool newDs, 
                                     bool changedDs, 
                                     bool todeleteDs, 
                                     bool deleted, 
                                     List<SerializableFieldValueList> fieldValues, 
                                     bool showOnlyGeneralInformations = false) {
            TableNo = tableNo;
            TableName = tableName;
            TableType = tabletype;
            New = newDs;
            Changed = changedDs;
            ToDelete = todeleteDs;
            Deleted = deleted;
            // Keeps the caller's list instance rather than a copy.
            FieldValues = fieldValues;
            ShowOnlyGeneralInformations = showOnlyGeneralInformations;
        }

        public DebugIRecordViewModel(int tableNo, 
                                     string tableName, 
                                     string tabletype) {
            TableNo = tableNo;
            TableName = tableName;
            TableType = tabletype;
            // Marks the record as summary-only; FieldValues stays null here, so consumers must not
            // expect field data.
            ShowOnlyGeneralInformations = true;
        }

        /// <summary>
        /// id
        /// </summary>
        public int TableNo { get; set; }

        /// <summary>
        /// Def name of table
        /// </summary>
        public string TableName { get; set; }

        /// <summary>
        /// Def type of table
        /// </summary>
        public string TableType { get; set; }

        /// <summary>
        /// Fields Value List
        /// </summary>
        public List<SerializableFieldValueList> FieldValues { get; set; }

        /// <summary>
        /// New
        /// </summary>
        public bool New { get; set; }

        /// <summary>
        /// IsChanged
        /// </summary>
        public bool Changed { get; set; }

        /// <summary>
        /// Marked for ToDelete
        /// </summary>
        public bool ToDelete { get; set; }

        /// <summary>
        /// Marked for Deleted
        /// </summary>
        public bool Deleted { get; set; }

        /// <summary>
        /// Only General Information include
        /// </summary>
        public bool ShowOnlyGeneralInformations { get; set; }
    }
}
