/*
 * Holds a process-wide debug switch, set from the command-line arguments, together with the
 * argument name and the generic error texts that are used when detailed messages stay hidden.
 */
using CyroTix.Framework.Graphics;

namespace CyroTix.Toolkit.Debug
{
    public static class DebuggingFlags
    {
        public const string ShowDebugInfoArg = "ShowDebugInfo";

        public const string GenericWebError = "server error occured (enable debugging information for a specific error message)";

        public const string GenericFatClientError = "server error occured (enable debugging information for a specific error message)";

        public static bool ShowDebugInfo;  // = false

        public static void EvalCommandLine(string[] args)
        {
            // Every call overwrites the flag, so a later call without the argument switches it off
            // again.
            ShowDebugInfo = CommonString.ArgExist(args, ShowDebugInfoArg);
        }
    }
}
