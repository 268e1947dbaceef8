/*
 * Log entry wrapping an AppRuntimeException, with Text copied from the exception's Message at
 * construction.
 */
using System;

namespace ZalroNor.Error.Impl
{
    [Serializable]
    public class ErrorEntry : ErrorLogEntryAdapter
    {
        public ErrorEntry(AppRuntimeException exception)
        {
            Exception = exception;
            Text = exception.Message;
        }

        public AppRuntimeException Exception { get; private set; }
    }
}
