/*
 * Internal contract for one serialization step run against a shared FormatterContext.
 */
using System;
using System.Runtime.Serialization;
using CyroTix.Server.Network.Lib.Formatter.WaveFormatter.Serializable;

namespace CyroTix.Server.Network.Lib.Formatter.WaveFormatter.Action
{
    internal interface ISerializeAction
    {
        void Execute(FormatterContext context);
    }
}
