using System;

namespace CyroTix.Framework.Logging
{
    /// <summary>
    /// Members have implicit values from 0 in declaration order; inserting or reordering one
    /// changes the number of every later member.
    /// </summary>
    public enum LogCategories
    {
        Error,
        Warning,
        Info,
        Sql,
        Brick,
        Lock,
        Security,
        Performance,
        Beat,
        Task,
        Activity,
        Threading,
        Saml,
        SamlError,
        PerformanceEvent,
        /// <summary>
        /// No particular category.
        /// </summary>
        None,
        /// <summary>
        /// Diagnostic output for developers.
        /// </summary>
        Debug,
        /// <summary>
        /// An exception written as a message of its own.
        /// </summary>
        Exception,
        /// <summary>
        /// The runs of background tasks.
        /// </summary>
        TaskLog,
    }

    public interface ILanronoLogger
    {
        void CommandLineInit(string[] args);
        void LogException(Exception e, string message, LogCategories logCategory);
        /// <summary>
        /// The extra flag lets the logger decide whether inner exceptions are logged too.
        /// </summary>
        void LogException(Exception e, string message, LogCategories error, bool recursiveExceptionLoggin);
        /// <summary>
        /// installId is an optional string and defaults to empty.
        /// </summary>
        void Write(string message, LogCategories category, string installId = "");
    }
}
