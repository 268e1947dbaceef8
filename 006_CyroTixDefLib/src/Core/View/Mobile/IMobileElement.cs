/*
 * Gives a mobile element a settable multilingual name.
 */
using CyroTix.MultiLang;

namespace CyroTix.DefLib.Core.View.Mobile
{
    public interface IMobileElement
    {
        MultiLangString Name { get; set; }
    }
}
