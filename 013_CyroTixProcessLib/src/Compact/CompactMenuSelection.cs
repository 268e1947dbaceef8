/*
 * A menu action of kind Selection that identifies its target only by the Guid in SelectionID.
 */
using System;

namespace CyroTix.Process.Lib.Compact
{
    [System.Serializable]
    public class CompactMenuSelection : CompactMenuActionBase
    {
        public Guid SelectionID { get; set; }

        public override CompactMenuActionType Type
        {
            get
            {
                return CompactMenuActionType.Selection;
            }
        }
    }
}
