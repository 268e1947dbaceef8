/*
 * One tree node holding a folder, a list of scripts and a list of child vertices, all freely
 * settable.
 */
using System.Collections.Generic;

namespace CyroTix.Process.Lib.Packages
{
    [System.Serializable]
    public class ScriptTreeVertex
    {
        public List<Script> Scripts { get; set; }
        public List<ScriptTreeVertex> SubVertices { get; set; }
        public ScriptFolder CurrentFolder { get; set; }
    }
}
