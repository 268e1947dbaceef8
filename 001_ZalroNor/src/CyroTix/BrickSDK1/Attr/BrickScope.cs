using System;

namespace CyroTix.BrickSDK1.Attr
{
    /// <summary>
    /// This is a flags enum, so values combine, for example Server | Gui = 0x06. None is 0, so
    /// HasFlag(None) is always true.
    /// </summary>
    [Flags]
    public enum BrickScope
    {
        /// <summary>
        /// corresponds to no brick scope set
        /// </summary>
        None   = 0x0,
        /// <summary>
        /// mobile compatible
        /// </summary>
        Mobile = 0x01,
        /// <summary>
        /// serverside compatible
        /// </summary>
        Server = 0x02,
        /// <summary>
        /// guicompatible
        /// </summary>
        Gui    = 0x04,
        /// <summary>
        /// no dependencies or brick must be invisible
        /// </summary>
        Always = 0x08
    }
}
