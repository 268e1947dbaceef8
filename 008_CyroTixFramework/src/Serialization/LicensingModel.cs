namespace CyroTix.Framework.Serialization
{
    /// <summary>
    /// The licence model of a legacy licence file. Only model 0 is converted to the current
    /// licence format; contract licences take precedence when two licences are merged.
    /// </summary>
    public enum LicensingModel
    {
        Concurrent = 0,
        Contract = 1,
        NamedUser = 2
    }
}
