/*
 * Serializable entry for one field of a record: its id and name, its current and previous values,
 * and a second current and previous pair filled from the dbValue and dbOldValue arguments.
 */
using System; 
using CyroTix.Framework.Session;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Toolkit;
using CyroTix.Framework.Logging;
using CyroTix.DefLib.Core;
using CyroTix.DefLib.Access.BusinessServices;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;

namespace CyroTix.Toolkit.DebugViewModels {
    [Serializable]
    public class SerializableFieldValueList {
        /// <summary>
        /// Constructor
        /// </summary>
        public SerializableFieldValueList() {
        }

        /// <summary>
        /// Assigns each argument to its property unchanged; any of the four values may be null, and
        /// all are held by reference.
        /// </summary>
        public SerializableFieldValueList(int fid, string name, object fieldValue, object fieldOldvalue, object dbValue, object dbOldValue) {
            Fid = fid;
            Name = name;
            FieldValue = fieldValue;
            FieldOldValue = fieldOldvalue;
            DbFieldValue = dbValue;
            DbFieldOldValue = dbOldValue;
        }

        /// <summary>
        /// Field id
        /// </summary>
        public int Fid { set; get; }

        /// <summary>
        /// Def name of Field
        /// </summary>
        public string Name { set; get; }

        /// <summary>
        /// Value of Field
        /// </summary>
        public Object FieldValue { set; get; }

        /// <summary>
        /// Value before change
        /// </summary>
        public Object FieldOldValue { set; get; }

        /// <summary>
        /// Set from the dbValue constructor argument and kept separate from FieldValue.
        /// </summary>
        public Object DbFieldValue { set; get; }

        public Object DbFieldOldValue { set; get; }
    }
}
