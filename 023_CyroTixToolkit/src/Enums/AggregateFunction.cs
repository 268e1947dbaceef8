namespace CyroTix.Toolkit.Enums
{
    /// <summary>
    /// Aggregate applied to a field (column) of a selection.
    /// </summary>
    public enum AggregateFunction
    {
        /// <summary>
        /// No aggregate.
        /// </summary>
        None = 0,
        /// <summary>
        /// Number of values.
        /// </summary>
        Count,
        /// <summary>
        /// Number of distinct values.
        /// </summary>
        CountDistinct,
        /// <summary>
        /// Smallest value.
        /// </summary>
        Min,
        /// <summary>
        /// Largest value.
        /// </summary>
        Max,
        /// <summary>
        /// Standard deviation.
        /// </summary>
        Stdev,
        /// <summary>
        /// The field is used but not shown.
        /// </summary>
        Hide,
    }
}
