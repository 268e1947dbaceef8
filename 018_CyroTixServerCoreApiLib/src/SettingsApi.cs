using System;
using System.Collections.Generic;
using System.IO;
using CyroTix.Framework.Session;
using CyroTix.Server.Network.Lib.Callable;

namespace CyroTix.Server.CoreApi.Lib
{
    /// <summary>
    /// Server side of <see cref="ISettingsApi"/>: the installation's settings files, one ini file per application name
    /// in its data path (<c>&lt;appName&gt;.ini</c>: <c>[section]</c> lines followed by <c>key=value</c> lines; lines
    /// starting with ; or # are comments). Sections and keys are matched without regard to case.
    /// </summary>
    public class SettingsApi : ISettingsApi
    {
        /// <summary>
        /// The value of the key in the section of the application's settings file; defaultValue when the file, the
        /// section or the key is missing.
        /// </summary>
        public string ReadSettingsValue(string section, string k, string defaultValue, string appName)
        {
            return ReadSection(section, appName).TryGetValue(k, out var value) ? value : defaultValue;
        }

        /// <summary>
        /// The keys and values of the section of the application's settings file (empty when there is none).
        /// </summary>
        public Dictionary<string, string> ReadSection(string section, string appName)
        {
            var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var file = Path.Combine(CallableFactory.Call<IAdminApi>().GetDataPath(SecurityToken.InstallIdFromThread()), appName + ".ini");
            if (!File.Exists(file))
                return values;

            var inSection = false;
            foreach (var rawLine in File.ReadAllLines(file))
            {
                var line = rawLine.Trim();
                if (line.Length == 0 || line[0] == ';' || line[0] == '#')
                    continue;
                if (line[0] == '[' && line.EndsWith("]", StringComparison.Ordinal))
                {
                    inSection = string.Equals(line.Substring(1, line.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase);
                    continue;
                }
                var separator = line.IndexOf('=');
                if (inSection && separator > 0)
                    values[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim();
            }
            return values;
        }
    }
}
