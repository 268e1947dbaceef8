/*
 * Database kinds with fixed values 2 and 3, each tagged by OppAttributes with one key.
 */
using CyroTix.Framework.Attributes;

namespace CyroTix.Framework
{
    
    public enum DbTypes
    {
        [OppAttributes("SQL-Server")] MsSql = 2,

        [OppAttributes("ORACLE")] Oracle = 3
    }
}
