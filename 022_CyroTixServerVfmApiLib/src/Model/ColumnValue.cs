namespace CyroTix.Server.VfmApi.Lib.Model
{
    using CyroTix.Framework.Serialization;
    using System;

    /// <summary>
    /// Class for ColumnValue
    /// </summary>
    [Serializable]
    [LanronoSerializableAttribute]
    public class ColumnValue
    {
        /// <summary>
        /// Value to compare
        /// </summary>
        public object Value;

        /// <summary>
        /// Name of column
        /// </summary>
        public string Column;
    }
}
