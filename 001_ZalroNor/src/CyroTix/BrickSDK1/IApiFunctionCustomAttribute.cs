namespace CyroTix.BrickSDK1
{
    /// <summary>
    /// Marks an attribute that belongs to a function's metadata (ApiFunction, BrickDefinition); the
    /// definitions hand them on through IApiFunctionDefinition.CustomAttributes.
    /// </summary>
    public interface IApiFunctionCustomAttribute
    {
    }
}
