/*
 * Extends a field value with a change id and the value the field held before, which the internal
 * Value setter keeps current by shifting the existing value into the before slot on each
 * assignment.
 */
using System;
using CyroTix.DefLib.Access.Db;
using CyroTix.Toolkit.DebugViewModels;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables
{
    /// <summary>
    /// Basic Serializable Entry describing a field
    /// and it value. Readonly fields
    /// </summary>
    [Serializable] public class FieldValueWithBeforeValue: FieldValue, IDebugValue
    {
        private object _valueBefore;

        /// <summary>
        /// Copies table number, field id and current value from org, adding only the change id and
        /// the before value.
        /// </summary>
        public FieldValueWithBeforeValue(ulong changeId, FieldValue org, object valueBefore)
            : this(changeId, org.DefDbTableNo, org.FId, org.Value, valueBefore)
        {
        }
        public FieldValueWithBeforeValue(ulong changeId,
            IField iField,
            object currentValue, object preValue)
            : base(iField, currentValue)
        {
            ChangeId = changeId;
            _valueBefore = preValue;
        }
        
        //To filter a change list by a validation, where only the current value is available
        internal FieldValueWithBeforeValue(ulong changeId, int defDbTableNo, int fId, object value, object valueBefore)
            : base(defDbTableNo, fId, value)
        {
            ChangeId = changeId;
            _valueBefore = valueBefore;
        }

        public ulong ChangeId { get; private set; }

        public object ValueBefore => _valueBefore;

        public override object Value
        {
            get => base.Value;
            // Only one step of history is kept: starting at 5, setting 7 gives before 5, then
            // setting 9 gives before 7 and 5 is lost.
            internal set
            {
                _valueBefore = base.Value;
                base.Value = value;
            }
        }

        public IDebugViewModel GetDebugViewModel(object env)
        {
            return new DebugFieldValueWithBeforeValueViewModel(Value, ValueBefore, FId, DefDbTableNo);
        }
    }
}
