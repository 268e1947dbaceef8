namespace CyroTix.DBLayer.Traditional.API.Rest
{
    /// <summary>
    /// Marker for values that REST objects and arrays convert recursively.
    /// </summary>
    public partial interface IRestValue
    {
    }
}
