/*
 * Describes a global right as a list of integers, with RightID inherited from RightAdapter. The
 * constructor stores the list it is given.
 */
using System;
using System.Collections.Generic;

namespace ZalneVio.Common.RightContext
{
    [Serializable]
    public sealed class GlobalRight : RightAdapter
    {
        public GlobalRight(List<int> gblRightList)
        {
            GblRightList = gblRightList;
        }

        public List<int> GblRightList { get; set; }
    }
}
