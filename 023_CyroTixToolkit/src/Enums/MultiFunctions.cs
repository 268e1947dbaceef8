namespace CyroTix.Toolkit.Enums
{
    /// <summary>
    /// Functions that can be applied to several selected records at once.
    /// No code of this program names a member: values are only stored and passed on as numbers.
    /// </summary>
    public enum MultiFunctions
    {
    }
}
