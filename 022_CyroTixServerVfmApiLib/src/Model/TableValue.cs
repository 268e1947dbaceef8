namespace CyroTix.Server.VfmApi.Lib.Model
{
    using CyroTix.Framework.Serialization;
    using System;
    /// <summary>
    /// Class for TableValue
    /// </summary>
    [Serializable]
    [LanronoSerializableAttribute]
    public class TableValue
    {
        /// <summary>
        /// Id of column
        /// </summary>
        public Guid Id;

        /// <summary>
        /// Value for comparison
        /// </summary>
        public Object Value;
    }
}
