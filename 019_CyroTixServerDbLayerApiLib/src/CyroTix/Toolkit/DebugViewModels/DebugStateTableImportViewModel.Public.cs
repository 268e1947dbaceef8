using System; 
using System.Collections.Generic;

namespace CyroTix.Toolkit.DebugViewModels {
    /// <summary>
    /// Record used for import
    /// </summary>
    [Serializable]
    public class DebugStateTableImportViewModel : DebugIRecordViewModel {

        /// <summary>
        /// Attributes of the import source record
        /// </summary>
        public List<KeyValuePair<string, object>> ImportSourceRecordAttributes { get; set; }

        /// <summary>
        /// Only a parameterless constructor exists, so every value is set through properties.
        /// </summary>
        public DebugStateTableImportViewModel() {
        }
    }
}
