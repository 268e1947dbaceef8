/*
 * Holds one table number and the TableRights value granted on it, as a serializable RightAdapter
 * whose debugger view shows the table number.
 */
using System.Diagnostics;
using CyroTix.Toolkit.Session;

namespace ZalneVio.Common.RightContext
{
    [System.Serializable]
    [DebuggerDisplay("TableRight = {TblNo}")]
    public sealed class TableRight : RightAdapter
    {
        public TableRight(int iTblNo, TableRights rightName)
        {
            TblNo = iTblNo;
            TblRights = rightName;
        }

        public int TblNo { get; set; }
        public TableRights TblRights { get; set; }
    }
}
