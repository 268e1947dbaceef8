using System;
using System.Data;
using System.Linq;

namespace CyroTix.Toolkit.Serialization
{
    /// <summary>
    /// Serializable form of a <see cref="DataTable"/> (or a page of it), stored by columns.
    /// </summary>
    [Serializable]
    public class DataTableSurrogate
    {
        /// <summary>
        /// Creates an empty table.
        /// </summary>
        public DataTableSurrogate()
        {
            DataColumnSurrogates = new DataColumnSurrogate[0];
        }

        /// <summary>
        /// Creates the surrogate of the table's rows from <paramref name="skip"/> on, at most <paramref name="count"/> rows
        /// (a negative count takes all remaining rows).
        /// </summary>
        public DataTableSurrogate(DataTable table, int skip, int count)
        {
            TableName = table.TableName;
            var rows = table.Rows.Cast<DataRow>().Skip(Math.Max(skip, 0));
            if (count >= 0)
                rows = rows.Take(count);
            var rowArray = rows.ToArray();
            RecordCount = rowArray.Length;
            DataColumnSurrogates = table.Columns.Cast<DataColumn>()
                .Select(c => new DataColumnSurrogate(c.ColumnName, c.Caption, c.Ordinal, c.DataType,
                    rowArray.Select(r => r.IsNull(c) ? null : r[c]).ToArray()))
                .ToArray();
        }

        /// <summary>
        /// Name of the source table.
        /// </summary>
        public string TableName { get; set; }

        /// <summary>
        /// The columns with their values.
        /// </summary>
        public DataColumnSurrogate[] DataColumnSurrogates { get; set; }

        /// <summary>
        /// Number of rows.
        /// </summary>
        public int RecordCount { get; set; }

        /// <summary>
        /// Number of columns.
        /// </summary>
        public int ColumnCount => DataColumnSurrogates?.Length ?? 0;

        /// <summary>
        /// Value in the row of the column at <paramref name="columnIndex"/> in <see cref="DataColumnSurrogates"/>.
        /// </summary>
        public object GetValue(int rowIndex, int columnIndex)
        {
            return DataColumnSurrogates[columnIndex][rowIndex];
        }

        /// <summary>
        /// The column with the name, or null.
        /// </summary>
        public DataColumnSurrogate GetColumnByName(string columnName)
        {
            return DataColumnSurrogates?.FirstOrDefault(c => c != null && c.ColumnName == columnName);
        }

        /// <summary>
        /// Builds a <see cref="DataTable"/> with the columns and rows of this surrogate.
        /// </summary>
        public DataTable ConvertToDataTable()
        {
            var table = new DataTable(TableName);
            var columns = DataColumnSurrogates ?? new DataColumnSurrogate[0];
            foreach (var column in columns)
                table.Columns.Add(new DataColumn(column.ColumnName, column.DataType ?? typeof(object)) { Caption = column.Caption });

            for (int row = 0; row < RecordCount; row++)
                table.Rows.Add(columns.Select(c => c[row] ?? DBNull.Value).ToArray());

            return table;
        }
    }
}
