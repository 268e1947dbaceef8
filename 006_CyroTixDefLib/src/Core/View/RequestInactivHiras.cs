/*
 * Parameterless callback that yields a sequence of ints.
 */
using System.Collections.Generic;

namespace CyroTix.DefLib.Core.View
{
    public delegate IEnumerable<int> RequestInactivHiras();
}
