/*
 * Describes a right on one field, identified by a table number and a field id, with a FieldRights
 * value. The constructor sets all three, and RightID comes from RightAdapter.
 */
using System;
using System.Diagnostics;
using CyroTix.Toolkit.Session;

namespace ZalneVio.Common.RightContext
{
    [Serializable,
    DebuggerDisplay("FieldRight = {TblNo}: {FId}")]
    public sealed class FieldRight : RightAdapter
    {
        public FieldRight(int fId, int tblNo, FieldRights rightName)
        {
            FId = fId;
            TblNo = tblNo;
            FieldRights = rightName;
        }

        public int TblNo { get; set; }

        public int FId { get; set; }

        public FieldRights FieldRights { get; set; }
    }
}
