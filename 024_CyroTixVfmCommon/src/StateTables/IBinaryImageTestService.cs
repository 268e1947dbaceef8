namespace CyroTix.Vfm.Common.StateTables
{
    /// <summary>
    /// Checks a value meant for a binary (image) field before it is stored; each platform
    /// registers its own implementation.
    /// </summary>
    public interface IBinaryImageTestService
    {
        /// <summary>
        /// Whether the value may be stored in a binary field; the check may replace the value by
        /// a compliant form.
        /// </summary>
        bool CheckBinaryIsValueCompliant(ref object value);
    }
}
