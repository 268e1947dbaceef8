/*
 * Holds a step catalog table number, a filter field, a test value, lists of valid and invalid
 * values and an optional object record, all freely settable.
 */
using System;
using System.Collections.Generic;

namespace CyroTix.Db.Connectionlib
{
    [Serializable]
    public class TransactionLinkContext
    {
        public int StepCatTableNo { get; set; }

        public int FilterFid { get; set; }

        public object TestDeviceValue { get; set; }

        public IEnumerable<string> ValidValues { get; set; }

        public IEnumerable<string> InvalidValues { get; set; }

        public int ObjectRecordTblNo { get; set; }

        public Guid? ObjectRecordGuid { get; set; }
    }
}
