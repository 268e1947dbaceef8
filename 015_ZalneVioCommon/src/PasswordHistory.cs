/*
 * Config object holding a list of password hash strings, created empty so callers can add to it
 * without a null check.
 */
using System.Collections.Generic;
using CyroTix.Vfm.Common.Settings;

namespace ZalneVio.Common
{
    public class PasswordHistory : IConfigMarker
    {
        public PasswordHistory()
        {
            PwHashHistory = new List<string>();
        }

        public List<string> PwHashHistory { get; set; }
    }
}
