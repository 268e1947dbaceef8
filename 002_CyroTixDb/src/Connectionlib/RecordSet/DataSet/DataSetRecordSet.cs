using System;
using System.Data;
using System.Runtime.Serialization;
using CyroTix.Server.VfmApi.Lib.DbConnection;

namespace CyroTix.Db.Connectionlib.RecordSet.DataSet
{
    /// <summary>
    /// The DataSetRecordSet combines a DataSet and a RecordSet to combine the advanteages of both.
    /// </summary>
    [Serializable]
    public class DataSetRecordSet : System.Data.DataSet, IRecordSet
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public DataSetRecordSet()
        { }
        /// <summary>
        /// Serialization constructor
        /// </summary>
        /// <param name="info">SerializationInfo.</param>
        /// <param name="context">StreamingContext.</param>
        protected DataSetRecordSet(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
        /// <summary>
        /// Serialization constructor
        /// </summary>
        /// <param name="info">SerializationInfo.</param>
        /// <param name="context">StreamingContext.</param>
        /// <param name="constructSchema">True/False.</param>
        protected DataSetRecordSet(SerializationInfo info, StreamingContext context, bool constructSchema)
            : base(info, context, constructSchema)
        {
        }

        /// <summary>
        /// Is ture in case of the RecordSet is at EOF
        /// </summary>
        public bool EOF
        {
            // EOF holds no cursor position. It is true only when the first table has no rows, so
            // it never changes as rows are read.
            get
            {
                // Only Tables[0] is used. A set with no tables throws IndexOutOfRangeException
                // here, as every other member does.
                return Tables[0].Rows.Count == 0;
            }
        }

        /// <summary>
        /// The number of items in the RecordSet
        /// </summary>
        public int Count
        {
            get
            {
                // Rows in any table after the first are not counted.
                return Tables[0].Rows.Count;
            }
        }

        /// <summary>
        /// Retrun the value in the specfied row and column as the specfied type.
        /// </summary>
        /// <typeparam name="T">The destinct type.</typeparam>
        /// <param name="row">The row from which to convert.</param>
        /// <param name="col">The column from which to convert.</param>
        /// <returns>The value at the given position</returns>
        public T Val<T>(int row, int col) where T : class
        {
            // DBNull gives null. The "as" cast also gives null when the stored value is not a T,
            // so a null result does not tell the two cases apart.
            if (Tables[0].Rows[row][col] == System.DBNull.Value)
                return null;
            return Tables[0].Rows[row][col] as T;
        }
        /// <summary>
        /// Retrun the value in the specfied row and column as the specfied type.
        /// </summary>
        /// <param name="row">The row from which to convert.</param>
        /// <param name="col">The column from which to convert.</param>
        /// <returns>The DateTime value at the given position</returns>
        public DateTime Val2DateTime(int row, int col)
        {
            // DBNull maps to DateTime.MinValue. Any stored value that is not a boxed DateTime
            // throws InvalidCastException on the unbox.
            if (Tables[0].Rows[row][col] == System.DBNull.Value)
                return DateTime.MinValue;
            return (DateTime)Tables[0].Rows[row][col];
        }

        /// <summary>
        /// Retrun the value in the specfied row and column as the specfied type.
        /// </summary>
        /// <param name="row">The row from which to convert.</param>
        /// <param name="col">The column from which to convert.</param>
        /// <returns>The DateTime value at the given position</returns>
        public DateTime Val2DateTime(int row, string col)
        {
            // Columns[col] returns null for an unknown name, so a missing column ends in
            // NullReferenceException rather than a default.
            return Val2DateTime(row, Tables[0].Columns[col].Ordinal);
        }

        /// <summary>
        /// Retrun the value in the specfied row and column as the the specfied type.
        /// </summary>
        /// <param name="row">The row from which to convert.</param>
        /// <param name="col">The column from which to convert.</param>
        /// <returns>The string value at the given position</returns>
        public string Val2Str(int row, int col)
        {
            // DBNull and a stored empty string both come back as "", so callers cannot tell them
            // apart.
            if (Tables[0].Rows[row][col] == System.DBNull.Value)
                return "";
            return Tables[0].Rows[row][col].ToString();
        }

        /// <summary>
        /// Retrun the value in the specfied row and column as the the specfied type.
        /// </summary>
        /// <param name="row">The row from which to convert.</param>
        /// <param name="col">The column from which to convert.</param>
        /// <returns>The string value at the given position</returns>
        public string Val2Str(int row, int col, string defaultVal)
        {
            if (Tables[0].Rows[row][col] == System.DBNull.Value)
                return defaultVal;
            return Tables[0].Rows[row][col].ToString();
        }

        /// <summary>
        /// Retrun the value in the specfied row and column as the the specfied type.
        /// </summary>
        /// <param name="row">The row from which to convert.</param>
        /// <param name="col">The column from which to convert.</param>
        /// <returns>The string value at the given position</returns>
        public string Val2Str(int row, string col)
        {
            return Val2Str(row, Tables[0].Columns[col].Ordinal);
        }

        /// <summary>
        /// Retrun the value in the specfied row and column as the the specfied type.
        /// </summary>
        /// <param name="row">The row from which to convert.</param>
        /// <param name="col">The column from which to convert.</param>
        /// <returns>The string value at the given position</returns>
        public string Val2Str(int row, string col, string defaultVal)
        {
            // This is the only Val2Str overload that checks bounds. A row past the end or an
            // unknown column returns defaultVal instead of throwing.
            if (Tables[0].Rows.Count > row && Tables[0].Columns.Contains(col))
            {
                return Val2Str(row, Tables[0].Columns[col].Ordinal, defaultVal);
            }

            return defaultVal;
        }

        /// <summary>
        /// Retrun the value in the specfied row and column as the specfied type.
        /// </summary>
        /// <param name="row">The row from which to convert.</param>
        /// <param name="col">The column from which to convert.</param>
        /// <returns>The integer value at the given position</returns>
        public int Val2Int(int row, int col)
        {
            return Val2IntCore(row, col, 0);
        }

        /// <summary>
        /// Retrun the value in the specfied row and column as the specfied type.
        /// </summary>
        /// <param name="row">The row from which to convert.</param>
        /// <param name="col">The column from which to convert.</param>
        /// <returns>The integer value at the given position</returns>
        public int Val2Int(int row, int col, int defaultVal)
        {
            return Val2IntCore(row, col, defaultVal);
        }

        /// <summary>
        /// Every failure returns defaultVal: DBNull, empty text, text that is not an integer, and
        /// any exception from a bad row or column. A decimal 12.5 becomes "12.5", which fails the
        /// parse and gives the default; it is not truncated to 12.
        /// </summary>
        private int Val2IntCore(int row, int col, int defaultVal)
        {
            try
            {
                if (Tables[0].Rows[row][col] == System.DBNull.Value)
                    return defaultVal;
                if (Tables[0].Rows[row][col].ToString() == "")
                    return defaultVal;
                int result;
                if (!int.TryParse(Tables[0].Rows[row][col].ToString(), out result))
                    return defaultVal;
                return int.Parse(Tables[0].Rows[row][col].ToString());
            }
            catch
            {
                return defaultVal;
            }
        }

        /// <summary>
        /// Retrun the value in the specfied row and column as the specfied type.
        /// </summary>
        /// <param name="row">The row from which to convert.</param>
        /// <param name="col">The column from which to convert.</param>
        /// <returns>The integer value at the given position</returns>
        public int Val2Int(int row, string col)
        {
            return Val2Int(row, Tables[0].Columns[col].Ordinal);
        }

        /// <summary>
        /// DBNull maps to Guid.Empty. Only a boxed Guid unboxes; a Guid stored as a string throws
        /// InvalidCastException.
        /// </summary>
        private Guid Val2Guid(int row, int col)
        {
            if (Tables[0].Rows[row][col] == System.DBNull.Value)
                return Guid.Empty;
            return (Guid)Tables[0].Rows[row][col];
        }
        public Guid Val2Guid(int row, string col)
        {
            return Val2Guid(row, Tables[0].Columns[col].Ordinal);
        }

        /// <summary>
        /// Checks weither or not the RecordSet is containing the given column.
        /// </summary>
        /// <param name="sColumnName">The coloumn name to look for.</param>
        /// <returns>True in case of matching or False if not.</returns>
        public bool ContainsColumn(string sColumnName)
        {
            return Tables[0].Columns.Contains(sColumnName);
        }

        /// <summary>
        /// Convert the given data row value to the given return type.
        /// </summary>
        /// <param name="val">The value to convert.</param>
        /// <param name="defaultVal">The default value to check, defines the return type.</param>
        /// <returns>The converted value</returns>
        public static string RowValue(object val, string defaultVal)
        {
            // Only DBNull maps to defaultVal. A plain null reaches val.ToString() and throws
            // NullReferenceException.
            if (val == System.DBNull.Value)
                return defaultVal;
            return val.ToString();
        }

        /// <summary>
        /// Convert the given data row value to the given return type.
        /// </summary>
        /// <param name="val">The value to convert.</param>
        /// <param name="defaultVal">The default value to check, defines the return type.</param>
        /// <returns>The converted value</returns>
        public static int RowValue(object val, int defaultVal)
        {
            if (val == System.DBNull.Value)
                return defaultVal;
            // Unlike Val2Int, this converts instead of parsing. Doubles round to the nearest even
            // integer, so 2.5 gives 2 and 3.5 gives 4. A string "12.5" throws FormatException, and
            // a plain null gives 0.
            return Convert.ToInt32(val);
        }

        /// <summary>
        /// Return the value of the column named by the given colname in the given data row with the type of the given default value.
        /// </summary>
        /// <param name="row">The data row to read from.</param>
        /// <param name="colname">The name of the column.</param>
        /// <param name="defaultVal">The default value containsing the type of the return value.</param>
        /// <returns>The converted value.</returns>
        public static int Val(DataRow row, string colname, int defaultVal)
        {
            // A missing column returns the default instead of throwing, so these static helpers
            // suit rows from differing queries.
            if (!row.Table.Columns.Contains(colname))
                return defaultVal;
            return RowValue(row[colname], defaultVal);
        }
        /// <summary>
        /// Return the value of the column named by the given colname in the given data row with the type of the given default value.
        /// </summary>
        /// <param name="row">The data row to read from.</param>
        /// <param name="colname">The name of the column.</param>
        /// <param name="defaultVal">The default value containsing the type of the return value.</param>
        /// <returns>The converted value.</returns>
        public static string Val(DataRow row, string colname, string defaultVal)
        {
            if (!row.Table.Columns.Contains(colname))
                return defaultVal;
            return RowValue(row[colname], defaultVal);
        }
        /// <summary>
        /// Return an array of strigs where each element represents the values of a specified column.
        /// </summary>
        /// <param name="colname">The column name to read.</param>
        /// <returns>an string array</returns>
        public string[] Val2List(string colname)
        {
            // The array is sized from Count once. An empty table gives an empty array. An unknown
            // column name throws on the first row, and DBNull entries become "".
            string[] result = new string[Count];
            for (int i = 0; i < Count; i++)
                result[i] = Val2Str(i, colname);
            return result;
        }
        /// <summary>
        /// Current sql statement in string representation.
        /// </summary>
        public string CommandText { get; set; }
    }
}
