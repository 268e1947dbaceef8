/*
 * Contract for an object holding a readable and writable formatting culture and UI culture.
 */
using System.Globalization;

namespace CyroTix.Framework.Session
{
    public interface ICultureSettings
    {
        CultureInfo CurrentCulture { get; set; }
        CultureInfo CurrentUiCulture { get; set; }
    }
}
