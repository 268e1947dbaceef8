using ZalroNor.Context;

namespace ZalroNor
{
    /// <summary>
    ///   An executable script represents a ruleName which has been loaded
    ///   and can be started from server environment.
    /// </summary>
    public interface IExecutableScript
    {
        /// <summary>
        /// Gets the script ruleName.
        /// </summary>
        string Id { get; }

        /// <summary>
        ///   Runs this compiled script. If an appContext is specified,
        ///   uses the values from the specified appContext. Otherwise
        ///   uses the currently active app context.
        /// </summary>
        object Run(IAppContext context, string ruleId = null);
    }
}
