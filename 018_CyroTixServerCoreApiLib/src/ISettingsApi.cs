using CyroTix.Server.Network.Lib.Attributes;
using System.Collections.Generic;

namespace CyroTix.Server.CoreApi.Lib
{
    /// <summary>
    /// Diese Klasse beinhaltet alle Controller/Services, die für Tweedback benötigt werden
    /// alle diese Controller/Services sind durch die Proxy-Mechanismen programmiert worden
    /// </summary>
    public interface ISettingsApi
    {
        #region ************************Settings*************************
        /// <summary>
        /// Cached ignoring the security token. defaultValue is part of the call.
        /// </summary>
        [Cache(CacheSecurityTokenBehavior.Ignore)]
        string ReadSettingsValue(string section, string k, string defaultValue, string appName);

        /// <summary>
        /// Returns the section as string pairs and is not marked for caching.
        /// </summary>
        Dictionary<string, string> ReadSection(string section, string appName);
        #endregion
    } 
}
