using System;
using CyroTix.Framework.Unity;

namespace CyroTix.Framework.Logging
{
    /// <summary>
    /// Static logging facade. Calls go to whatever ILanronoLogger the factory holds, which is
    /// EmptyLogger until it is replaced.
    /// </summary>
    public class LogWrapper : UnityBasedFactory<ILanronoLogger>
    {
        /// <summary>
        /// One shared instance, so every static call uses the same factory.
        /// </summary>
        private static readonly LogWrapper Instance = new LogWrapper();

        public LogWrapper() : base(new EmptyLogger())
        {
        }

        public static void CommandLineInit(string[] args)
        {
            Instance.Factory.CommandLineInit(args);
        }

        /// <summary>
        /// Logs the exception with its own message under LogCategories.Error.
        /// </summary>
        public static void LogException(Exception e)
        {
            LogException(e, e.Message, LogCategories.Error);
        }

        /// <summary>
        /// Logs the exception under LogCategories.Error.
        /// </summary>
        public static void LogException(Exception e, string message)
        {
            LogException(e, message, LogCategories.Error);
        }

        public static void LogException(Exception e, string message, LogCategories logCategory)
        {
            Instance.Factory.LogException(e, message, logCategory);
        }

        /// <summary>
        /// Writes the message under LogCategories.Info.
        /// </summary>
        public static void Write(string v)
        {
            Write(v, LogCategories.Info);
        }

        public static void Write(string v, LogCategories info)
        {
            // Uses the default installId of the logger's Write method.
            Instance.Factory.Write(v, info);
        }

        public static void LogException(Exception e, string v1, LogCategories error, bool v2)
        {
            Instance.Factory.LogException(e, v1, error, v2);
        }
    }
}
