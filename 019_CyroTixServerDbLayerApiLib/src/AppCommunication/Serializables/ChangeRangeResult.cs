/*
 * Immutable result holders for change range operations: ChangeRangeResult carries an optional
 * record, an optional changed change range and a status flag, and ClearChangeRangeResult pairs a
 * change range with several records. Every value is set only through a constructor.
 */
using System;
// ReSharper disable UnusedMember.Global

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables
{
    /// <summary>
    /// Result of building any change range
    /// </summary>
    [Serializable] public sealed class ChangeRangeResult
    {
        /// <summary>
        /// Only Record is set here, so Status stays false and ChangeRange stays null.
        /// </summary>
        public ChangeRangeResult(FromServerOnly.StateTableReader record)
        {
            Record = record;
        }
        
        public ChangeRangeResult(bool status, FromServerOnly.StateTableReader record)
        {
            Record = record;
            Status = status;
        }
        
        public ChangeRangeResult(bool status, ChangeRangeAdapter changeRange)
        {
            ChangeRange = changeRange;
            Status = status;
        }

        public ChangeRangeResult(bool status, FromServerOnly.StateTableReader record, ChangeRangeAdapter changeRange)
        {
            Record = record;
            Status = status;
            ChangeRange = changeRange;
        }

        /// <summary>
        /// Status is not passed and stays false, so a caller reading Status cannot tell this case
        /// from an explicit false.
        /// </summary>
        public ChangeRangeResult(ChangeRangeAdapter changeRange, FromServerOnly.StateTableReader record)
        {
            Record = record;
            ChangeRange = changeRange;
        }
        
        public FromServerOnly.StateTableReader Record { get; }
        
        /// <summary>
        /// The changed change range, if it is modified by server
        /// </summary>
        public ChangeRangeAdapter ChangeRange { get; }
        
        /// <summary>
        /// Info if the change range did influence the overall execution
        /// </summary>
        public bool Status { get; }
    }

    /// <summary>
    /// Unlike ChangeRangeResult, this class has no Serializable attribute; the records array is
    /// kept as passed, so later changes to it by the caller show up here.
    /// </summary>
    public class ClearChangeRangeResult
    {
        public ClearChangeRangeResult(ChangeRangeAdapter cr,
            FromServerOnly.StateTableReader[] records)
        {
            ChangeRange = cr;
            Records = records;
        }
        
        public ChangeRangeAdapter ChangeRange { get; }
        
        public FromServerOnly.StateTableReader[] Records { get; }
    }
}
