namespace ZalroNor
{
    /// <summary>
    ///   Loader service for script source objects.
    /// </summary>
    public interface IScriptSourceLoader
    {
        /// <summary>
        ///   Loads a script source object.
        /// </summary>
        /// <param name="id">Rule identification string</param>
        /// <returns>New instance of an <see cref="IScriptSource"/>
        /// implementation.</returns>
        IScriptSource Load(string id);

        /// <summary>
        ///   Queries a list of all existing script sources which
        ///   could be loaded with this loader implementation.
        /// </summary>
        string[] ScriptList { get; }
    }
}
