/*
 * Debug view model that copies a DataRow's values into a dictionary keyed by column name.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace CyroTix.Toolkit.DebugViewModels
{
    [Serializable]
    public class DebugDataRowViewModel : IDebugViewModel
    {
        public DebugDataRowViewModel()
        {
            // Always created here, so a null row still yields an empty dictionary rather than
            // null.
            ValuesDictionary = new Dictionary<string, object>();
        }

        public DebugDataRowViewModel(DataRow datarow) : this()
        {
            if (datarow == null)
            {
                return;
            }

            foreach (DataColumn column in datarow.Table.Columns)
            {
                // The DataRow indexer returns DBNull.Value for missing values, so those are stored
                // as that object, not null.
                ValuesDictionary.Add(column.ColumnName, datarow[column]);
            }
        }

        public Dictionary<string, object> ValuesDictionary { get; set; }
    }
}
