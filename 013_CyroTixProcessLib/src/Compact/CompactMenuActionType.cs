/*
 * Menu action kinds: Rule is 1, so Selection is 2 and a default value of 0 matches no member.
 */
using System;
using System.Xml.Serialization;
using CyroTix.Toolkit.Consts;

namespace CyroTix.Process.Lib.Compact
{
    [Serializable]
     public enum CompactMenuActionType
    {
        Rule=1,
        Selection
    }
}
