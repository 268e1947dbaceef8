namespace CyroTix.Toolkit.Enums
{
    /// <summary>
    /// Operator that joins a condition with the conditions before it.
    /// </summary>
    public enum JoinOperators
    {
        /// <summary>
        /// No join: a set with this operator renders as nothing.
        /// </summary>
        None = 0,
        /// <summary>
        /// Logical AND.
        /// </summary>
        AND = 1,
        /// <summary>
        /// Logical OR.
        /// </summary>
        OR = 2,
    }
}
