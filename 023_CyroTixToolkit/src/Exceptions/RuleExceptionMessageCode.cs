namespace CyroTix.Toolkit.Exceptions
{
    /// <summary>
    /// Message numbers of rule exceptions that have no number of their own at the throwing place;
    /// they follow the last number given in the code (100088).
    /// </summary>
    public enum RuleExceptionMessageCode
    {
        /// <summary>A data rule aborted the save.</summary>
        RuleAborted = 100089,

        /// <summary>The catalog update or the save rule of a commit failed.</summary>
        CatalogUpdate = 100090
    }
}
