namespace CyroTix.Process.Lib.Interpreter.Blocks
{
    /// <summary>
    /// Marker for the extra information a parsed block carries (for example its <see cref="Parser.SourceInformation"/>);
    /// read back with <see cref="BlockAdapter.GetProperty{T}"/>.
    /// </summary>
    public interface IBlockProperty
    {
    }
}
