/*
 * A no-op ILanronoLogger: every method accepts its arguments and returns at once, so any log call
 * routed to it is silently discarded.
 */
using System;

namespace CyroTix.Framework.Logging
{
    public class EmptyLogger : ILanronoLogger
    {
        public void LogException(Exception e, string message, LogCategories logCategory)
        {
        }

        public void LogException(Exception e, string message, LogCategories error, bool recursiveExceptionLoggin)
        {
        }

        public void Write(string message, LogCategories category, string installId = "")
        {
        }

        public void CommandLineInit(string[] args)
        {
        }
    }
}
