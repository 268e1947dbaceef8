using System;
using System.Collections.Generic;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Session;
using CyroTix.Framework.Unity;
using Unity;
using Xunit;

namespace CyroTix.Tests.Part008
{
    /// <summary>
    /// These tests swap the global container, so they share one collection and do not run in
    /// parallel with each other.
    /// </summary>
    [Collection(UnityCollection.Name)]
    public class LoggingTests
    {
        /// <summary>
        /// Lines is static because RegisterType without a lifetime builds a new logger on each
        /// resolve.
        /// </summary>
        private sealed class ListLogger : ILanronoLogger
        {
            public static readonly List<string> Lines = new List<string>();

            public void CommandLineInit(string[] args) { Lines.Add("init " + string.Join(" ", args)); }

            public void LogException(Exception e, string message, LogCategories logCategory)
            {
                Lines.Add(logCategory + ": " + message + " (" + e.GetType().Name + ")");
            }

            public void LogException(Exception e, string message, LogCategories error, bool recursiveExceptionLoggin)
            {
                Lines.Add(error + ": " + message + " recursive=" + recursiveExceptionLoggin);
            }

            public void Write(string message, LogCategories category, string installId = "")
            {
                Lines.Add(category + ": " + message);
            }
        }

        [Fact]
        public void LogWrapper_UsesTheRegisteredLogger_AfterTheContainerIsReplaced()
        {
            // Without a registered logger the calls are swallowed.
            LogWrapper.Write("lost");

            var container = new UnityContainer();
            container.RegisterType<ILanronoLogger, ListLogger>();
            container.RegisterType<ICultureSettings, IgnoreCultureSettings>();
            // Reinit replaces the global container that LogWrapper resolves the logger from.
            UnityBase.Reinit(container);
            try
            {
                // Lines is cleared only after Reinit, because the list is static and may hold
                // lines from earlier runs.
                ListLogger.Lines.Clear();
                LogWrapper.Write("plain");
                LogWrapper.Write("sql", LogCategories.Sql);
                LogWrapper.LogException(new InvalidOperationException("boom"));
                LogWrapper.LogException(new ArgumentException("x"), "with message");
                LogWrapper.LogException(new ArgumentException("x"), "deep", LogCategories.Security, true);

                // Write without a category logs as Info. LogException without a category logs as
                // Error and uses the exception's message when none is given.
                Assert.Equal(new[]
                {
                    "Info: plain",
                    "Sql: sql",
                    "Error: boom (InvalidOperationException)",
                    "Error: with message (ArgumentException)",
                    "Security: deep recursive=True"
                }, ListLogger.Lines);
            }
            finally
            {
                // The replacement container holds only the culture settings, so later tests get no
                // logger but still find ICultureSettings.
                var fresh = new UnityContainer();
                fresh.RegisterType<ICultureSettings, IgnoreCultureSettings>();
                UnityBase.Reinit(fresh);
            }
        }
    }
}
