/*
 * Accepts every binary value as compliant: the check returns true and never changes the ref value.
 */
using CyroTix.Vfm.Common.StateTables;

namespace CyroTix.Mobile.Service
{
    public class BinaryImageTestService : IBinaryImageTestService
    {
        #region IBinaryImageTestService Members
        public bool CheckBinaryIsValueCompliant(ref object value)
        {
            return true;
        }
        #endregion
    }
}
