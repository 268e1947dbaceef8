/*
 * Signals that a generated number needs more digits than its mask provides.
 */
using System;

namespace CyroTix.Server.DbLayer.Lib.Db.Sequence
{
    public class AutoSequencerOverflowException: Exception
    {
        public AutoSequencerOverflowException(string message)
            : base(message)
        {
        }
    }
}
