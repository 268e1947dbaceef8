/*
 * A snapshot of server counters held as public fields: channels, threads, private memory as a
 * 64-bit value, and counts of token managers and change ranges.
 */
using System;
using CyroTix.Framework.Serialization;

namespace CyroTix.Server.CoreApi.Lib.Model
{
    [Serializable][LanronoSerializable]
    public class ServerStatus
    {
        public int ChannelCount;
        public long PrivateMemorySize64;
        public int ThreadCount;
        public int SecurityTokenManagerCount;
        public int ChangeRangeCount;
        public int ChangeRangeSessionCount;
    }
}
