/*
 * Abstract serializable base for the right types, giving each one a Guid RightID.
 */
using System;

namespace ZalneVio.Common.RightContext
{
    [Serializable]
    public abstract class RightAdapter
    {
        public Guid RightID { get; set; }
    }
}
