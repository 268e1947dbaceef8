namespace CyroTix.AppStack.Util
{
    /// <summary>
    /// Marks a rule data table; the debugger hands such values on as they are, without a debug view model.
    /// </summary>
    public interface ILhDataTable
    {
    }
}
