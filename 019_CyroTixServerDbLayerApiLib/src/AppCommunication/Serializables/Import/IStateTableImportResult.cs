using System;
using System.Collections.Generic;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Toolkit.Exceptions;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.Import
{
    /// <summary>
    /// The result of a running import, found in the rule context under RuleArgNames.StateTableImportResult:
    /// its presence marks a save as part of an import (lock priority Import); SaveContext reports into it
    /// what the save changed, or which records failed and why.
    /// </summary>
    public interface IStateTableImportResult
    {
        /// <summary>
        /// Records the guids of the records a successful save modified, per table number.
        /// </summary>
        void AddModifiedRecordGuids(Dictionary<int, HashSet<Guid>> recordGuids);

        /// <summary>
        /// Records the guids of the records a successful save created, per table number.
        /// </summary>
        void AddCreatedRecordGuids(Dictionary<int, HashSet<Guid>> recordGuids);

        /// <summary>
        /// Records the records of a failed save: the errors, the change range that was saved, its modified
        /// records per table number and the import handling found in the rule context (may be null).
        /// </summary>
        void AddErroneousRecords(IList<SysError> errors, ChangeRangeAdapter changeRange, Dictionary<int, HashSet<IRecord>> modifiedRecords, StateTableImport handling);

        /// <summary>
        /// Records the given errors with the import result.
        /// </summary>
        void AddErrors(IList<SysError> errors);
    }
}
