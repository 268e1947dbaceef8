namespace CyroTix.Server.VfmApi.Lib.Model
{
    using CyroTix.Framework.Serialization;
    using System;
    /// <summary>
    /// Class for ColumnValue for multiple columns with the same value
    /// </summary>
    [Serializable]
    [LanronoSerializableAttribute]
    public class ColumnValues
    {
        /// <summary>
        /// Value for comparison
        /// </summary>
        public object Value;

        /// <summary>
        /// Column names
        /// </summary>
        public string[] Columns;
    }
}
