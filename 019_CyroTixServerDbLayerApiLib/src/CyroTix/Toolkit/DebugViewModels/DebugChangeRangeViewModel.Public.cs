/*
 * Serializable data holder describing a change range for debug preview and save. It carries the
 * records involved, their links as record pairs, the records marked for deletion, field
 * modifications per record, error and warning flags, and system errors. It has no behavior: the
 * full constructor assigns each argument, and the parameterless one leaves every property at its
 * default.
 */
using System; 
using System.Collections.Generic;
using System.Diagnostics; 
using CyroTix.Framework.Session;
using CyroTix.Toolkit;
using CyroTix.Framework.Logging;
using CyroTix.DefLib.Core;
using CyroTix.DefLib.Access.BusinessServices;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;

namespace CyroTix.Toolkit.DebugViewModels {
    /// <summary>
    /// Object used for Debug/Preview and Save functionality
    /// </summary>
    [Serializable]
    public class DebugChangeRangeViewModel : IDebugViewModel {

        /// <summary>
        /// Leaves every collection property null and every flag false, so consumers must tolerate
        /// null Links, Deletions, Modifications, Records and SysErrors.
        /// </summary>
        public DebugChangeRangeViewModel() {
        }

        /// <summary>
        /// Stores the passed collections themselves, without copying or null checks, so later
        /// changes made by the caller show through this object.
        /// </summary>
        public DebugChangeRangeViewModel(List<DebugIRecordViewModel> deletions,
                                         bool hasChanges,
                                         bool hasError,
                                         bool hasWarning,
                                         List<Tuple<DebugIRecordViewModel, DebugIRecordViewModel>> links,
                                         Dictionary<DebugIRecordViewModel, Dictionary<int, DebugFieldValueWithBeforeValueViewModel>> modifications,
                                         IEnumerable<DebugIRecordViewModel> records,
                                         List<Object> sysErrors) {
            Deletions = deletions;
            HasChanges = hasChanges;
            HasError = hasError;
            HasWarning = hasWarning;
            Links = links;
            // Modifications is keyed by record instance, and DebugIRecordViewModel does not
            // override equality, so a lookup only succeeds with the same object used as the key.
            // The inner dictionary maps an int field key to the new and previous value.
            Modifications = modifications;
            Records = records;
            SysErrors = sysErrors;
        }

        /// <summary>
        /// Linking Information
        /// </summary>
        public List<Tuple<DebugIRecordViewModel, DebugIRecordViewModel>> Links { get; set; }
        
        /// <summary>
        /// Marked for Delete
        /// </summary>
        public List<DebugIRecordViewModel> Deletions { get; set; }

        /// <summary>
        /// There are Changes
        /// </summary>
        public Boolean HasChanges { get; set; }

        /// <summary>
        /// Has DataAccessErrors
        /// </summary>
        public Boolean HasError { get; set; }

        /// <summary>
        /// Has DataAccessError Warnings
        /// </summary>
        public Boolean HasWarning { get; set; }

        /// <summary>
        /// Modifications
        /// </summary>
        public Dictionary<DebugIRecordViewModel, Dictionary<int, DebugFieldValueWithBeforeValueViewModel>> Modifications { get; set; }

        /// <summary>
        /// Any Records
        /// </summary>
        public IEnumerable<DebugIRecordViewModel> Records { get; set; }

        /// <summary>
        /// Any SystematicErrors (like Exceptions)
        /// </summary>
        public List<Object> SysErrors { get; set; }
    }
}
