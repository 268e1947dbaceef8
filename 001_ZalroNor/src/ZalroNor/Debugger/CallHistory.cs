/*
 * Records rule calls as a stack of timestamped items. Each item copies the nesting depth from the
 * Depth field at the time it is pushed, and the constructor pushes the root rule first. TableWatch
 * pairs a table number with a field id.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using ZalroNor.Context;
using CyroTix.Framework.Serialization;
using CyroTix.Toolkit.Consts;
using CyroTix.Toolkit.Serialization;

namespace ZalroNor.Debugger
{
    [Serializable]
    public class CallHistory : Stack<CallHistoryItem>
    {
        public CallHistory(string rootRule)
        {
            RootRule = rootRule;
            Add(rootRule);
        }

        public string RootRule { get; private set; }

        public bool WasCutOff { get; set; }

        /// <summary>
        /// Callers adjust Depth themselves; Add stamps its current value, which is 0 for the root
        /// item.
        /// </summary>
        public int Depth;

        public void Add(string ruleName)
        {
            Push(new CallHistoryItem(ruleName, Depth));
        }
    }

    [Serializable]
    [DebuggerDisplay("{NestingDepth} {RuleName} {TimeStamp}")]
    public class CallHistoryItem
    {
        public CallHistoryItem(string ruleName, int nestingDepth)
        {
            RuleName = ruleName;
            NestingDepth = nestingDepth;
            // Local time from DateTime.Now, not UTC.
            TimeStamp = DateTime.Now;
        }

        public DateTime TimeStamp { get; private set; }
        public string RuleName { get; private set; }
        public int NestingDepth { get; private set; }
    }

    [Serializable]
    [LanronoSerializable]
    public class TableWatch
    {
        public int TableNo;
        public int FieldId;
    }
}
