using System;

namespace CyroTix.Toolkit.Serialization
{
    /// <summary>
    /// Serializable column of a <see cref="DataTableSurrogate"/>, holding the column's values of all rows.
    /// </summary>
    [Serializable]
    public class DataColumnSurrogate
    {
        /// <summary>
        /// Creates an empty column.
        /// </summary>
        public DataColumnSurrogate()
        {
            Values = new object[0];
        }

        /// <summary>
        /// Creates a column with its values (one per row).
        /// </summary>
        public DataColumnSurrogate(string columnName, string caption, int columnIndex, Type dataType, object[] values)
        {
            ColumnName = columnName;
            Caption = caption;
            ColumnIndex = columnIndex;
            DataType = dataType;
            Values = values ?? new object[0];
        }

        /// <summary>
        /// Name of the column.
        /// </summary>
        public string ColumnName { get; set; }

        /// <summary>
        /// Caption shown to the user.
        /// </summary>
        public string Caption { get; set; }

        /// <summary>
        /// Position of the column in the source table.
        /// </summary>
        public int ColumnIndex { get; set; }

        /// <summary>
        /// Type of the column's values.
        /// </summary>
        public Type DataType { get; set; }

        /// <summary>
        /// Values per row; null for a database null.
        /// </summary>
        public object[] Values { get; set; }

        /// <summary>
        /// Value of the row.
        /// </summary>
        public object this[int rowIndex]
        {
            get { return Values[rowIndex]; }
            set { Values[rowIndex] = value; }
        }
    }
}
