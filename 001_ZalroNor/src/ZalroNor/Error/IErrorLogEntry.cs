/*
 * A read-only error log record that exposes its text and the time it was logged.
 */
using System;

namespace ZalroNor.Error
{
    public interface IErrorLogEntry
    {
        String Text { get; }
        DateTime LogTime { get; }
    }
}
