using System.Collections.Concurrent;

namespace CyroTix.Process.UI.API
{
    /// <summary>
    /// The "sta" variables of rule scripts: values stored under a name starting with "sta" live
    /// on across rule runs, for as long as the app runs.
    /// </summary>
    public static class StaVariableDictionary
    {
        private static readonly ConcurrentDictionary<string, object> Variables = new ConcurrentDictionary<string, object>();

        /// <summary>
        /// The shared variables, by name.
        /// </summary>
        public static ConcurrentDictionary<string, object> GetDictionary()
        {
            return Variables;
        }
    }
}
