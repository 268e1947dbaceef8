using System.Globalization;

namespace CyroTix.Framework.Session
{
    /// <summary>
    /// Usually, you'd pass this to the resolve call, if a culture is not required e.g. for decimal parsing.
    /// </summary>
    public class IgnoreCultureSettings : ICultureSettings
    {
        /// <summary>
        /// Both properties start null; setting them is left to the caller.
        /// </summary>
        public CultureInfo CurrentCulture { get; set; }
        public CultureInfo CurrentUiCulture { get; set; }
    }
}
