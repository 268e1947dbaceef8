namespace CyroTix.Framework.Serialization
{
    /// <summary>
    /// The program version a legacy licence file was issued for.
    /// </summary>
    public enum ProgramVersions
    {
        Vers1000 = 1000
    }
}
