namespace CyroTix.Selection.Common.Output
{
    using System;

    /// <summary>
    /// The query parameter.
    /// </summary>
    [Serializable]
    public class QueryParameter
    {
        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name { get; set; }


        /// <summary>
        /// Gets or sets the db value.
        /// </summary>
        public object DbValue { get; set; }
    }
}
