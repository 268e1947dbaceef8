/*
 * Holds the state of one import run: the rows being imported, progress and cancellation callbacks,
 * header attributes, session identifiers and an optional log file. Progress goes out through
 * ReportProgress, and the caller cancels by having that callback return false. Log text goes two
 * ways: ReportLogs passes messages to the caller, and FileLogging appends them to LogFile.
 * StartLogging should run first: it sets the start times, deletes any old log file and writes the
 * header. EndLogging then writes the end time and the duration from StartDateTime to
 * ImportEndTime, so callers should update ImportEndTime before calling it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.DefLib.Access.Db;
using CyroTix.Framework.Session;
using CyroTix.MultiLang;
using CyroTix.Toolkit.PersonnelFunction;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.Import
{
    public class ImportDataContext
    {
        #region public members ========================================================
        public ImportHeaderAttributes HeaderAttributes { get; set; }
        public DefDbWorld DefWorld { get; private set; }
        public long TotalCount { get; private set; }
        public bool SaveInOneStep { get; private set; }
        private string _logfile;
        /// <summary>
        /// A null or empty value is ignored, so the earlier path (null at first) stays in place. A
        /// name with no extension gets ".log" added: "import" becomes "import.log", while
        /// "import.txt" is kept as given.
        /// </summary>
        public string LogFile
        {
            get { return _logfile; }
            private set
            {
                if (string.IsNullOrEmpty(value)) return;
                if (string.IsNullOrEmpty(Path.GetExtension(value)))
                {
                    _logfile = value + ".log";
                }
                else
                {
                    _logfile = value;
                }
            }
        }
        public long ActualTick { get; private set; }
        public DateTime StartDateTime;
        public DateTime ImportStartTime, ImportEndTime;
        public string DataPath { get; private set; }

        public string DataSouce { get; set; }

        public string ImportSessionId { get; set; }

        public Guid ImportSessionUniqueId { get; set; }

        public readonly Dictionary<Guid, string> SourceInfo = new Dictionary<Guid, string>();

        /// <summary>
        /// Each row counts as one plus its own Count, so two rows with Counts of 3 and 0 give 5.
        /// </summary>
        public long Count
        {
            get
            {
                return Rows.Sum(stateTableImport => 1 + stateTableImport.Count);
            }
        }
        public PersonnelFunction PersonnelFunction { get; set; }

        #region delegates --------------------------------------------------------------
        /// <summary>
        /// Gets the total and the current counter; if it returns false, the import counts as
        /// cancelled by the user.
        /// </summary>
        public readonly ReportImportProgressDelegate ReportProgress;
        public delegate bool ReportImportProgressDelegate(long count, long current, string errMessage);

        public readonly ReportImportLogsDelegate ReportLogs;
        public delegate void ReportImportLogsDelegate(IEnumerable<ImportLogMessage> logs, string font = "");

        public enum LogSeverity
        {
            Fatal = 0,
            Error = 1,
            Warning = 2,
            Info = 3,
            Trace = 4,
            Laber = 5,
            Log = 6
        }

        #endregion
        #endregion

        #region Public Functions =======================================================

        /// <summary>
        /// Null callbacks are replaced with no-ops, and the default progress callback returns true,
        /// so the import never looks cancelled. Each context gets a new ImportSessionUniqueId.
        /// DataPath is fetched from the admin API using the install id of the current thread's
        /// security token.
        /// </summary>
        public ImportDataContext(ReportImportProgressDelegate reportProgress, ReportImportLogsDelegate reportLogs, string logFile, bool saveInOneStep,PersonnelFunction personnelFunction, ImportSourceHeaderAttributesList headerAttributes = null)
        {
            reportProgress = reportProgress ?? ((count, current, text) => true);
            reportLogs = reportLogs ?? ((logs, font) => { });

            ReportProgress = reportProgress;
            ReportLogs = reportLogs;
            LogFile = logFile;
            SaveInOneStep = saveInOneStep;
            ImportSessionUniqueId = Guid.NewGuid();
            PersonnelFunction = PersonnelFunctionFactory.GetOrCreatePersonnelFunction(personnelFunction);

            DefWorld = DefDbWorld.CreateDefDbWorld();

            DataPath = CallableFactory.Call<IAdminApi>().GetDataPath(SecurityToken.FromThread().InstallId);
            // With no attributes given, an empty set is used in place of null.
            HeaderAttributes = headerAttributes != null ? ImportHeaderAttributes.FromList(headerAttributes) : new ImportHeaderAttributes();
        }
        public void Insert(int index, StateTableImport row)
        {
            Rows.Insert(index, row);
        }

        public void Add(StateTableImport row)
        {
            Rows.Add(row);
        }

        public void Clear()
        {
            Rows.Clear();
        }

        /// <summary>
        /// Sends the new total with a current value of 0 and resets the tick counter, so progress
        /// starts again for the new total.
        /// </summary>
        public void SetTotalCount(long count)
        {
            TotalCount = count;
            if (ReportProgress != null)
                ReportProgress(count, 0, "");
            ActualTick = 0;
        }

        public bool UserCancelled()
        {
            return SetCounterAndAnswerIfUserCancelled(ActualTick);
        }

        /// <summary>
        /// Stores the counter, then asks the callback. For example, with TotalCount 200 and counter
        /// 50, the callback gets (200, 50, ""), and a false answer makes this return true, meaning
        /// the user cancelled.
        /// </summary>
        public bool SetCounterAndAnswerIfUserCancelled(long counter)
        {
            ActualTick = counter;
            return ReportProgress != null && !ReportProgress(TotalCount, counter, "");
        }

        /// <summary>
        /// All three start times are set to the same moment, so EndLogging reports a zero duration
        /// unless ImportEndTime is moved later. Info entries from the list go above the schema,
        /// settings and options lines, and Error entries go below the start line.
        /// </summary>
        public bool StartLogging(List<KeyValuePair<LogSeverity, string>> list, string schemaName, string settingsName, string optionsName)
        {
            StartDateTime = DateTime.Now;
            ImportStartTime = StartDateTime;
            ImportEndTime = StartDateTime;

            var logtext = new StringBuilder();

            logtext.AppendLine(new string('*', 121));
            foreach (var logmessage in list.Where(entry => entry.Key == LogSeverity.Info))
            {
                logtext.AppendLine(logmessage.Value);
            }
            logtext.AppendLine(LangHelper.T("9459#Import-Schema: {0}", schemaName));
            logtext.AppendLine(LangHelper.T("9460#Import-Einstellungen: {0}", settingsName));
            logtext.AppendLine(LangHelper.T("9461#Import-Optionen: {0}", optionsName));
            logtext.AppendLine("Logdatei:      " + LogFile);
            logtext.AppendLine(new string('*', 121));
            logtext.AppendLine();
            logtext.AppendLine(LangHelper.T("1822#Import gestartet {0} {1}", StartDateTime.ToShortDateString(), StartDateTime.ToString("HH:mm:ss")));
            logtext.AppendLine();

            try
            {
                // The old file is deleted so that each run's log starts empty, since FileLogging
                // only appends.
                if (File.Exists(LogFile))
                    File.Delete(LogFile);

                foreach (var logmessage in list.Where(entry => entry.Key == LogSeverity.Error))
                {
                    logtext.AppendLine(logmessage.Value);
                }
                FileLogging(logtext.ToString());
                ReportLogs(new List<ImportLogMessage> { new ImportLogMessage(LogSeverity.Info, logtext.ToString()) });
                return true;
            }
            catch (Exception ex)
            {
                var logMessage = new ImportLogMessage(LogSeverity.Info,
                    LangHelper.T("1823#Import abgebrochen, da beim Erzeugen der Logdatei der folgender Fehler aufgetreten ist: {0}", ex.Message));
                FileLogging(logMessage);
                ReportLogs(new List<ImportLogMessage> { logMessage });
                return false;
            }
        }
        
        /// <summary>
        /// Only the largest unit that fits is used. For example, 90 minutes gives TotalHours 1.5,
        /// shown as "1:30 h". 75 seconds gives "1:15 min". 400 ms gives "400 ms". 12.5 s gives "12"
        /// plus the culture's decimal separator plus "50 s".
        /// </summary>
        public static string DurationToString(TimeSpan timeSpan)
        {
            if (timeSpan.TotalHours > 1)
                return timeSpan.ToString("%h\\:mm") + " h";
            if (timeSpan.TotalMinutes > 1)
                return timeSpan.ToString("%m\\:ss") + " min";
            if (timeSpan.TotalMilliseconds < 1000)
                return (int) timeSpan.TotalMilliseconds + " ms";
            var separator = SecurityToken.FromThread().CultureInfo.NumberFormat.NumberDecimalSeparator;
            // The separator is escaped in the custom format string, so a culture's comma or point
            // is printed as literal text.
            return timeSpan.ToString("%s\\"+separator+"ff") + " s";
        }
        /// <summary>
        /// Formats all durations in one shared unit: the largest unit needed by any of them.
        /// formatIndex maps a duration to 0 for hours, 1 for minutes, 2 for seconds and 3 for
        /// milliseconds. A null maps to 4, so it never decides the unit and is printed as "--". For
        /// example, 2 h and 30 s both use index 0 and give "2:00 h" and "0:00 h". At least one
        /// argument is needed, because Min throws on an empty sequence.
        /// </summary>
        public static string[] DurationStringsWithSameUnit(params TimeSpan?[] timeSpans)
        {
            Func<TimeSpan?, int, string> format = (timeSpan, index) =>
            {
                if (!timeSpan.HasValue || index > 3)
                    return "--";
                string[] templates =
                {
                    timeSpan.Value.ToString("%h\\:mm") + " h",
                    timeSpan.Value.ToString("%m\\:ss") + " min",
                    timeSpan.Value.ToString("%s\\" + SecurityToken.FromThread().CultureInfo.NumberFormat.NumberDecimalSeparator + "ff") + " s",
                    (int)timeSpan.Value.TotalMilliseconds + " ms"
                };
                return templates[index];
            };
            Func<TimeSpan?, int> formatIndex = timeSpan =>
            {
                if (!timeSpan.HasValue) return 4;
                // TakeWhile counts the false conditions before the first true one, which gives the
                // unit index. The last entry is always true, so the result is at most 3.
                return new[]
                {
                    timeSpan.Value.TotalHours > 1,
                    timeSpan.Value.TotalMinutes > 1,
                    timeSpan.Value.TotalSeconds > 1,
                    true
                }.TakeWhile(cond => !cond).Count();
            };

            var i = timeSpans.Min(timeSpan => formatIndex(timeSpan));

            return timeSpans.Select(timeSpan => format(timeSpan, i)).ToArray();
        }

        /// <summary>
        /// The result message is optional. The duration is measured from StartDateTime to
        /// ImportEndTime, not to now. An empty summary stops the method after the main block. A
        /// non-empty summary is sent with a monospaced font name, so that columns in it stay
        /// aligned.
        /// </summary>
        public bool EndLogging(string importResultMessage = null, string summary = "")
        {
            try
            {
                var logtext = new StringBuilder();
                if (!string.IsNullOrWhiteSpace(importResultMessage))
                {
                    logtext.AppendLine(importResultMessage);
                }
                logtext.AppendLine();
                logtext.AppendLine(LangHelper.T("1824#Import beendet") + ": " + DateTime.Now.ToShortDateString() + " " +
                                   DateTime.Now.ToString("HH:mm:ss"));
                logtext.AppendLine(LangHelper.T("7890#Import Dauer")+ " " + DurationToString(ImportEndTime - StartDateTime));
                var logMessage = new ImportLogMessage(LogSeverity.Info, logtext.ToString());
                FileLogging(logMessage);
                ReportLogs(new List<ImportLogMessage> { logMessage });
                var summaryMessage = new ImportLogMessage(LogSeverity.Info, summary);
                if (string.IsNullOrEmpty(summaryMessage.Message)) return true;
                FileLogging(summaryMessage);
                ReportLogs(new List<ImportLogMessage> { summaryMessage }, "Courier New");
                return true;
            }
            catch (Exception ex)
            {
                var logMessage = new ImportLogMessage(LogSeverity.Info,
                    LangHelper.T("1823#Import abgebrochen, da beim Erzeugen der Logdatei der folgender Fehler aufgetreten ist: {0}", ex.Message));
                FileLogging(logMessage);
                ReportLogs(new List<ImportLogMessage> { logMessage });
                return false;
            }
        }

        /// <summary>
        /// Does nothing when no log file was set. Otherwise it appends UTF-8 text followed by CRLF,
        /// and creates the file if it is missing.
        /// </summary>
        private void FileLogging(string log)
        {
            if (!string.IsNullOrEmpty(LogFile))
                File.AppendAllText(LogFile, string.Format("{0}\r\n", log), Encoding.UTF8);
        }

        private void FileLogging(ImportLogMessage log)
        {
            // Error and Fatal messages get a localized error label on its own line, and Warning
            // gets a localized notice label. All other severities are written without a label.
            var color = new LogSeverity[] { LogSeverity.Error, LogSeverity.Fatal }.Contains(log.Severity) ? LangHelper.T("8051#Fehler") + ":\r\n" : string.Empty;
            if (log.Severity == LogSeverity.Warning) color = LangHelper.T("8374#Hinweis") + ":\r\n";
            FileLogging(color + log.Message + "\r\n");
        }
        public void MessageOut(string msg)
        {
            ReportLogs?.Invoke(new List<ImportLogMessage>{new ImportLogMessage(LogSeverity.Info, msg)});
        }
        /// <summary>
        /// With a source given, the message is indented under a header line. For example, source
        /// "a.csv" and message "x\r\ny" become "== a.csv:\r\n   x\r\n   y".
        /// </summary>
        public ImportLogMessage CreateFormattedLogMessage(LogSeverity severity, string message, string importSourceInfo)
        {
            string messageText = string.IsNullOrEmpty(importSourceInfo)
                ? message : $"== {importSourceInfo}:\r\n   {message.Replace("\r\n", "\r\n   ")}";

            return new ImportLogMessage(severity, messageText);
        }

        /// <summary>
        /// Sends the entry only to the caller's log callback. WriteLogEntryToLogFile is the version
        /// that writes only to the file.
        /// </summary>
        public void AddLogEntry(LogSeverity severity, string message, string importSourceInfo)
        {
            var logMessage = CreateFormattedLogMessage(severity, message, importSourceInfo);

            ReportLogs(new List<ImportLogMessage> { logMessage });
        }

        public void WriteLogEntryToLogFile(LogSeverity severity, string message, string importSourceInfo)
        {
            var logMessage = CreateFormattedLogMessage(severity, message, importSourceInfo);

            FileLogging(logMessage);
        }
        /// <summary>
        /// Entries with Log severity are not passed on to the callback. If nothing else is left,
        /// the callback is not called at all.
        /// </summary>
        public void AddLogEntry(List<ImportLogMessage> logs)
        {
            var guiLogs = new List<ImportLogMessage>();
            var buffer = new StringBuilder();
            foreach (var log in logs)
            {
                buffer.AppendLine(log.Message);
                if (log.Severity != LogSeverity.Log) guiLogs.Add(log);
            }
            if (guiLogs.Count == 0) return;
            ReportLogs(guiLogs);
        }

        #endregion

        #region Overrides ==============================================================
        public override string ToString()
        {
            // Puts each row's text between CRLF pairs, so an empty context gives an empty string.
            return Rows.Aggregate("", (current, row) => current + string.Format("\r\n{0}\r\n", row));
        }
        #endregion
        #region private Members =====================================================

        /// <summary>
        /// Insert, Add and Clear change this list directly, and Count and ToString read from it.
        /// </summary>
        public List<StateTableImport> Rows = new List<StateTableImport>();

        #endregion
    }
}
