/*
 * Carries one periodic-update entry as plain settable values for a debug view, marked
 * [Serializable] so instances can go through .NET serialization; it holds no logic and checks none
 * of its values.
 */
using System;

namespace CyroTix.Toolkit.DebugViewModels
{
    /// <summary>
    /// Ein View-ViewModel-Model, das für den Debug Viewer erstellt wurde.
    /// Nicht für Programmlogik verwenden.
    /// </summary>
    [Serializable]
    public class DebugPeriodicUpdateElementViewModel : IDebugViewModel
    {
        /// <summary>
        /// Leaves every property at its default: DateTime.MinValue for ExecutionDate, false for the
        /// flags, and null for the nullable dates and the strings.
        /// </summary>
        public DebugPeriodicUpdateElementViewModel() { }

        /// <summary>
        /// Copies each argument unchanged into the property of the same name; no value is validated
        /// or trimmed.
        /// </summary>
        public DebugPeriodicUpdateElementViewModel(DateTime executionDate, bool isMarked,
            DateTime? nextExecutionDate, DateTime? nextPlannedDate, bool periodicUpdateBasisEditable,
            string periodicUpdateInfo, string periodicUpdateType, string transId, string transKind)
        {
            ExecutionDate = executionDate;
    
            IsMarked = isMarked;
    
            NextExecutionDate = nextExecutionDate;
    
            NextPlannedDate = nextPlannedDate;
    
            PeriodicUpdateBasisEditable = periodicUpdateBasisEditable;
    
            PeriodicUpdateInfo = periodicUpdateInfo;
    
            PeriodicUpdateType = periodicUpdateType;
    
            TransId = transId;
    
            TransKind = transKind;
        }
        
        public DateTime ExecutionDate { get; set; }

        public bool IsMarked { get; set; }

        public DateTime? NextExecutionDate { get; set; }

        public DateTime? NextPlannedDate { get; set; }

        public bool PeriodicUpdateBasisEditable { get; set; }

        public string PeriodicUpdateInfo { get; set; }

        public string PeriodicUpdateType { get; set; }

        public string TransId { get; set; }

        public string TransKind { get; set; }
    }
}
