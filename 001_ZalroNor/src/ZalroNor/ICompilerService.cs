namespace ZalroNor
{
    /// <summary>
    ///   Default service implementation for lambda compilation.
    /// </summary>
    public interface ICompilerService
    {
        /// <summary>
        ///   Compiles script from id which is either the corresponding script
        ///   source file name or a database id, depending on the context in
        ///   which the script compiler is running.
        /// </summary>
        /// <param name="source">
        ///   Script source object.
        /// </param>
        /// <returns>
        ///   An IExecutableScript is returned if script could be compiled
        ///   successfully, otherwise null.
        /// </returns>
        IExecutableScript Compile(IScriptSource source);
    }
}
