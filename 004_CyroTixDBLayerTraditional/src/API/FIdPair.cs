/*
 * Holds a pair of field ids, FId1 and FId2, set only in the constructor and shown as "FId1 ->
 * FId2" in the debugger and in ToString.
 */
using System;

namespace CyroTix.DBLayer.Traditional.API
{ 

    [Serializable]
    [System.Diagnostics.DebuggerDisplay("{FId1} -> {FId2}")]
    public class FIdPair
    {
        public FIdPair(int fId1, int fId2)
        {
            FId1 = fId1;
            FId2 = fId2;
        }
        public int FId1 { get; private set; }
        public int FId2 { get; private set; }

        public override string ToString()
        {
            return $"{FId1} -> {FId2}";
        }
    }
}
