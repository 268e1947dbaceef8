namespace CyroTix.Vfm.Common.Settings
{
    /// <summary>
    /// Marks a class as a configuration object that is stored per user in the settings table
    /// (T_USERSETTINGS), keyed by its type name.
    /// </summary>
    public interface IConfigMarker
    {
    }
}
