/*
 * Data holder pairing a type name with an implementation name and string pairs.
 */
using System.Diagnostics;

namespace ZalroNor.Configuration
{
    [DebuggerDisplay("BrickApi: {TypeName} -> {TypeImpl}")]
    public sealed class BrickApi
    {
        public string TypeName;
        public string TypeImpl;
        public System.Tuple<string, string>[] Bricks;
    }
}
