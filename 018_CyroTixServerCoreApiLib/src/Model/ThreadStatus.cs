/*
 * Describes one thread by id, creation time, running duration, wait reason and state. ThreadState
 * here means System.Diagnostics.ThreadState, because System.Threading is not imported.
 */
using System;
using System.Diagnostics;
using CyroTix.Framework.Serialization;

namespace CyroTix.Server.CoreApi.Lib.Model
{
    [Serializable][LanronoSerializable]
    public class ThreadStatus
    {
        public int ThreadId;
        public DateTime Created;
        public TimeSpan Running;
        public ThreadWaitReason WaitReason;
        public ThreadState State;
    }
}
