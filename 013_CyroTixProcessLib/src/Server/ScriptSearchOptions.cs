/*
 * Bit flags that select script groups: four single bits plus named unions. All is 15, IncludeUser
 * is 5, IncludeSystemUnconfirmed is 3 and IncludeUserUnconfirmed is 13.
 */
using System;

namespace CyroTix.Process.Lib.Server
{
    [Flags]
    public enum ScriptSearchOptions
    {
        All = SystemOnly | SystemUnconfirmedOnly | UserOnly | UserUnconfirmedOnly,
        SystemOnly = 1 << 0,
        SystemUnconfirmedOnly = 1 << 1,
        UserOnly = 1 << 2,
        UserUnconfirmedOnly = 1 << 3,
        IncludeUser = SystemOnly | UserOnly,
        IncludeSystemUnconfirmed = SystemOnly | SystemUnconfirmedOnly,
        IncludeUserUnconfirmed = SystemOnly | UserOnly | UserUnconfirmedOnly,
    }
}
