/*
 * Routes application log messages into named log4net loggers in one repository, adding rule,
 * client and install id context to each message before it is dispatched by category. Write does
 * nothing until ReinitLogger has filled the static logger fields. CommandLineInit can then point
 * the file appenders at a new file and lower the threshold, based on command-line arguments. The
 * LogException overloads all end in one that formats the exception chain and hands the text to
 * Write. CollectAllLogs zips the log folder, whose path CommandLineInit may have changed, and all
 * state lives in static fields shared by every instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using log4net.Repository.Hierarchy;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Session;
using CyroTix.Framework.Unity;
using CyroTix.Server.Network.Lib;
using CyroTix.Toolkit.Exceptions;
using CyroTix.Toolkit.Util;
using CyroTix.Toolkit.Util.Performance;
using Unity;

namespace CyroTix.Toolkit.Logging
{
	public class Log4NetLogger : ILanronoLogger
	{
		/// <summary>
		/// These headers start each block built by GetExceptionText, so the outer exception and
		/// each nested one can be told apart in the text.
		/// </summary>
		private static readonly string HeaderInnerexception = Environment.NewLine + "### INNER EXCEPTION ###" +
														   Environment.NewLine;
		private static readonly string HeaderException = Environment.NewLine + "### EXCEPTION ###" + Environment.NewLine;

		private const string Dash = "-";
		public const string Log4NetRepository = "log4net-default-repository";

		public static string LogFileName;
		/// <summary>
		/// This default folder under the temp path is used by CollectAllLogs when no folder is
		/// passed, and CommandLineInit replaces it with the directory of a given logFile.
		/// </summary>
		public static string LogFolderName = Path.Combine(Path.GetTempPath(), "CyroTix", "Log");

		/// <summary>
		/// These stay null until ReinitLogger runs, and Write checks only _log for null; most other
		/// categories reach their logger through a null-conditional call, so a missing logger drops
		/// the message.
		/// </summary>
		private static ILog _log;
		private static ILog _securityLog;
		private static ILog _performanceLog;
		private static ILog _beatLog;
		private static ILog _taskLog;
		private static ILog _activityLog;
		private static ILog _threadLog;
		private static ILog _sqlLog;
		private static ILog _samlLog;
		private static ILog _performanceEventLog;

		/// <summary>
		/// Reassigns all ten static logger fields by name from the shared repository.
		/// </summary>
		public static void ReinitLogger()
		{
			_log = LogManager.GetLogger(Log4NetRepository, "DefaultLogger");
			_securityLog = LogManager.GetLogger(Log4NetRepository, "SecurityLogger");
			_performanceLog = LogManager.GetLogger(Log4NetRepository, "PerformanceLogger");
			_beatLog = LogManager.GetLogger(Log4NetRepository, "BeatLogger");
			_taskLog = LogManager.GetLogger(Log4NetRepository, "TaskLogger");
			_activityLog = LogManager.GetLogger(Log4NetRepository, "ActivityLogger");
			_threadLog = LogManager.GetLogger(Log4NetRepository, "ThreadLogger");
			_sqlLog = LogManager.GetLogger(Log4NetRepository, "SqlLogger");
			_samlLog = LogManager.GetLogger(Log4NetRepository, "SamlLogger");
			_performanceEventLog = LogManager.GetLogger(Log4NetRepository, "PerformanceEventLogger");
		}

		public void Reinit()
		{
			ReinitLogger();
		}

		public void CommandLineInit(string[] args)
		{
			string logFile = CommonString.ParseArg(args, "logFile", "");

			if (!string.IsNullOrEmpty(logFile))
			{
				// When no logFile argument is given, LogFileName keeps its previous value, which
				// may be null, and the appenders are reassigned to it only when it is set.
				LogFileName = logFile;
				// For a logFile of "C:\logs\app.log" this gives "C:\logs", which is the folder
				// CollectAllLogs then zips by default.
				LogFolderName = Path.GetDirectoryName(logFile);
			}

			FileAppender fileAppender = null;
			foreach (var appender in ((Hierarchy)LogManager.GetRepository(Log4NetRepository)).Root.Appenders)
			{
				// A RollingFileAppender is retargeted here; any other FileAppender is handled in
				// the else branch, and appenders of other kinds are left untouched.
				var rollingFileAppender = appender as RollingFileAppender;
				if (rollingFileAppender != null && !string.IsNullOrEmpty(LogFileName))
				{
					rollingFileAppender.File = LogFileName;
					// Setting File alone does not reopen the output; ActivateOptions applies the
					// new path.
					rollingFileAppender.ActivateOptions();
				}
				else
				{
					fileAppender = appender as FileAppender;
					if (fileAppender != null && !string.IsNullOrEmpty(LogFileName))
					{
						fileAppender.File = LogFileName;
						fileAppender.ActivateOptions();
					}
				}
			}

			// Setting the threshold to All lets every level through, including the Debug level
			// that the Sql category uses.
			if (CommonString.ArgExist(args, "logAll"))
			{
				LogManager.GetRepository(Log4NetRepository).Threshold = Level.All;
			}
		}

		/// <summary>
		/// Looks up appenders by the configured names "RollingFileAppender" and then
		/// "FileAppender", and returns an empty string when neither exists.
		/// </summary>
		public static string GetLogFileName()
		{
			var hierarchy = (Hierarchy)LogManager.GetRepository(Log4NetRepository);

			var rollingFileAppender = hierarchy.Root.GetAppender("RollingFileAppender") as RollingFileAppender;
			if (rollingFileAppender != null)
			{
				return rollingFileAppender.File;
			}

			var fileAppender = hierarchy.Root.GetAppender("FileAppender") as FileAppender;
			if (fileAppender != null)
			{
				return fileAppender.File;
			}


			return "";
		}

		public static string GetCallStack()
		{
			var sb = new StringBuilder();
			var st = new System.Diagnostics.StackTrace();

			// GetFrames may return null, so an empty array stands in and the result is then an
			// empty string.
			foreach (var sf in st.GetFrames() ?? new System.Diagnostics.StackFrame[] { })
			{
				sb.Append(sf.GetMethod());
				sb.Append(" in ");
				sb.Append(sf.GetFileName());
				sb.Append(" at ");
				sb.Append(sf.GetFileLineNumber());
				sb.Append("\r\n");
			}
			return sb.ToString();
		}

		public void LogCallStack(SecurityToken securityToken, string message, LogCategories logCategory)
		{
			// The stack text follows the message after a colon and line break, and includes the
			// frames of GetCallStack and this method.
			Write(message + ":\r\n" + GetCallStack(), logCategory);
		}

		public void Write(string message, LogCategories category, string installId = "")
		{
			if (_log == null)
			{
				return;
			}

			// Stores the thread's install id as a log4net thread property so that layouts can
			// print it.
			ThreadContext.Properties["installid"] = SecurityToken.InstallIdFromThread();


			// Each prefix is added in front of the message, so the last one applied appears first;
			// with rule "R1", call rule "C1", client 5 and install id "I9", "msg" becomes "I9 -
			// Client: 5 - [Rule: R1] [CallRule: C1] msg". Performance and Security messages get
			// none of these prefixes.
			string callRule = AppStatistics.ClientRule;
			string rule = AppStatistics.CurrentRule;
			if (!string.IsNullOrEmpty(callRule) && 
				category != LogCategories.Performance &&
				category != LogCategories.Security)
			{
				message = "[CallRule: " + callRule + "] " + message;
			}
			if (!string.IsNullOrEmpty(rule) && 
				category != LogCategories.Performance &&
				category != LogCategories.Security)
			{
				message = "[Rule: " + rule + "] " + message;
			}


			if (SecurityToken.FromThread() != null && 
				category != LogCategories.Performance && 
				category != LogCategories.Security)
			{
				message = "Client: " + SecurityToken.FromThread().MandantId + " - " + message;
			}

			// A non-empty installId argument takes precedence over the install id stored on the
			// thread.
			if (!string.IsNullOrEmpty(installId) && 
				category != LogCategories.Performance && 
				category != LogCategories.Security)
			{
				message = installId + " - " + message;
			}
			else if (!string.IsNullOrEmpty(SecurityToken.InstallIdFromThread()) && 
					 category != LogCategories.Performance &&
					 category != LogCategories.Security)
			{
				message = SecurityToken.InstallIdFromThread() + " - " + message;
			}

			switch (category)
			{
				case LogCategories.Error:
					_log.Error(message);
					break;
				case LogCategories.Info:
					_log.Info(message);
					break;
				case LogCategories.Warning:
					_log.Warn(message);
					break;
				// Exception messages go to the default logger at Info level, not Error.
				case LogCategories.Exception:
					_log.Info(message);
					break;
				case LogCategories.Sql:
					_sqlLog.Debug(message);
					break;
				case LogCategories.Task:
					// Task messages are written only while NetworkFlags.LockLogging is set;
					// otherwise they are dropped.
					if (NetworkFlags.LockLogging)
					{
						_log.Info(message);
					}
					break;
				case LogCategories.Performance:
					_performanceLog?.Info(message);
					break;
				case LogCategories.Security:
					_securityLog?.Info(message);
					break;
				case LogCategories.Beat:
					_beatLog?.Info(message);
					break;
				case LogCategories.TaskLog:
					_taskLog?.Info(message);
					break;
				case LogCategories.Activity:
					_activityLog?.Info(message);
					break;
				case LogCategories.Threading:
					_threadLog?.Info(message);
					break;
				case LogCategories.Saml:
					_samlLog?.Info(message);
					break;
				case LogCategories.SamlError:
					_samlLog?.Error(message);
					break;
				case LogCategories.PerformanceEvent:
					_performanceEventLog?.Info(message);
					break;
			}
		}

		public void LogException(Exception e, string message, string errfunc, LogCategories logCategory)
		{
			LogException(e, message, errfunc, logCategory, true);
		}

		public void LogException(Exception e, string message, string errfunc, LogCategories logCategory, bool traverseInnerExceptions)
		{
			// The function name goes in front of the message, for example "Save:failed".
			LogException(e, errfunc + ":" + message, logCategory, traverseInnerExceptions);
		}

		public void LogException(Exception e, string message, LogCategories logCategory)
		{
			LogException(e, message, logCategory, true);
		}

		public void LogException(Exception e, string message, LogCategories logCategory, bool traverseInnerExceptions)
		{
			// A null message becomes "-" with no line break, so the exception text follows it
			// directly.
			string logText = (message == null ? "-" : message + Environment.NewLine) +
							 FormatAllExceptions4Logging(e, traverseInnerExceptions);

			Write(logText, logCategory);
		}

		/// <summary>
		/// Lists each readable public instance property with a non-null value as "Name = value, ",
		/// so the result ends with a trailing separator. Any failure, such as a null object, a
		/// throwing getter or an indexed property read without an index, is logged and gives an
		/// empty string.
		/// </summary>
		public string ConcatObjectPropertiesForLogging(string installId, object o)
		{
			try
			{
				var concat = new System.Text.StringBuilder("");

				var propertyInfos = o.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.FlattenHierarchy);
				foreach (var pi in propertyInfos)
				{
					if (pi.CanRead)
					{
						object value = pi.GetValue(o, null);

						if (value != null)
						{
							concat.Append(pi.Name + " = " + value + ", ");
						}
					}
				}

				return concat.ToString();
			}
			catch (Exception e)
			{
				LogException(e, "Error on concat ObjectProperties for Logging.", LogCategories.Error);
				return "";
			}
		}

		public static string FormatAllExceptions4Logging(Exception e, bool traverseInnerExceptions)
		{
			string logString = "";

			// A null exception gives an empty string.
			if (e != null)
			{
				logString += GetExceptionText(e, HeaderException);
			}

			if (e != null)
			{
				if (traverseInnerExceptions && e.InnerException != null)
				{
					logString += GetInnerExceptionText(e.InnerException);
				}
			}

			return logString;
		}

		/// <summary>
		/// Recurses down the InnerException chain until it reaches null, adding one block per
		/// level, so the deepest exception comes last.
		/// </summary>
		private static string GetInnerExceptionText(Exception e)
		{
			string logString = GetExceptionText(e, HeaderInnerexception);

			if (e.InnerException != null)
			{
				logString += GetInnerExceptionText(e.InnerException);
			}

			return logString;
		}

		private static string GetExceptionText(Exception e, string prefix)
		{
			string exceptionType = e.GetType().ToString();
			string exceptionMessage = e.Message;
			// StackTrace is null for an exception that was never thrown, so a dash is shown
			// instead.
			string stackTrace = e.StackTrace ?? Dash;
			string exceptionData = "";

			try
			{ 
				// Data entries are joined without a separator between pairs; any failure while
				// reading them leaves the Data line empty rather than losing the whole entry.
				if (e.Data != null && e.Data.Count > 0)
				{
					var exceptionDataSb = new StringBuilder();
					foreach (DictionaryEntry dataItem in e.Data)
					{
						exceptionDataSb.Append(dataItem.Key.ToString());
						exceptionDataSb.Append(" -> ");
						exceptionDataSb.Append(dataItem.Value);
					}
					exceptionData = exceptionDataSb.ToString();
				}
			}
			catch {}

			return prefix + "Type => " + exceptionType + Environment.NewLine +
				   "Message => " + exceptionMessage +
				   Environment.NewLine + "StackTrace => " + Environment.NewLine + stackTrace +
				   Environment.NewLine + "Data => " + exceptionData + Environment.NewLine;
		}

		#region Collect All Logs---------------------------------------------

		/// <summary>
		/// An empty or null logFolder falls back to LogFolderName. The zipper service comes from
		/// the Unity container, and the password, flag and name list are passed to it as given.
		/// </summary>
		public static void CollectAllLogs(string destZipfileName, string zipPassword = null, string logFolder = null)
		{
			if (string.IsNullOrEmpty(logFolder))
			{
				logFolder = LogFolderName;
			}

			var zipService = UnityBase.Resolve<IZipperService>();

			zipService.CompressFolder(logFolder, destZipfileName, zipPassword, true, new List<string> { "done", "bak", "backup", "keep" });
        }

        #endregion
    }
}
