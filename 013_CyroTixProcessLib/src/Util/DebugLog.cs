/*
 * Writes brick log lines through LogWrapper as "brickName: message". The exception overload
 * formats the message with string.Format only when arguments are given, e.g. "x {0}" with 5 gives
 * "x 5". It appends a line break and the exception's inner message, and swallows any exception
 * raised while formatting or logging.
 */
using ZalroNor.Context;
using CyroTix.Framework.Logging;
using CyroTix.Toolkit.Extension;

namespace CyroTix.Process.Lib.Util {
    public class DebugLog {
        public static void Log(IAppContext env, LogCategories category, string brickName, string message, params object[] args) {
            LogWrapper.Write(brickName + ": " + message, category);
        }

        public static void Log(IAppContext env, System.Exception exception, string brickName, string message,
            params object[] args) {
            try {
                Log(env, LogCategories.None, brickName,
                    ((args == null || args.Length == 0) ? message : string.Format(message, args)) + "\r\n" +
                    (exception == null ? "" : exception.InnerExceptionMessage()));
            }
            catch (System.Exception) {
            }
        }
    }
}
