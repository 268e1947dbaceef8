/*
 * Callback that returns the DefView entries for one def world name.
 */
using System.Collections.Generic;

namespace CyroTix.DefLib.Core.View
{
    public delegate IEnumerable<DefView> RequestDefViews(string defWorldName);
}
