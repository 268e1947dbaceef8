/*
 * Creates its own log4net logger in the default repository when constructed, attaches a file
 * appender that rolls over by size to the given path, and sets the logging level to Info. Write
 * then adds an install id to the front of each message and sends it to the Info or Error level.
 * The constructor calls CreateFileAppender, which also sets Encoding from the activated appender,
 * so Encoding stays null until construction completes.
 */
using System.IO;
using System.Text;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Session;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using log4net.Layout;
using log4net.Repository.Hierarchy;

namespace CyroTix.Toolkit.Logging
{
    public class DynamicLogWrapper
    {
        private readonly ILog _log;

        public string LogFileName;

        /// <summary>
        /// This temp-folder default is always replaced by the constructor with the directory part
        /// of the path it is given.
        /// </summary>
        public string LogFolderName = Path.Combine(Path.GetTempPath(), "CyroTix", "Log");

        public DynamicLogWrapper(string logFilePathAndName)
        {
            this.LogFileName = logFilePathAndName;
            this.LogFolderName = Path.GetDirectoryName(logFilePathAndName);

            // The cast assumes the default repository is a log4net Hierarchy; any other repository
            // type throws InvalidCastException here.
            log4net.Repository.Hierarchy.Hierarchy hierarchy = (log4net.Repository.Hierarchy.Hierarchy)log4net.LogManager.GetRepository("log4net-default-repository");
            Logger logger = hierarchy.LoggerFactory.CreateLogger(hierarchy, "dynamicLogger");
            logger.Hierarchy = hierarchy;
            logger.AddAppender(this.CreateFileAppender(logFilePathAndName));
            logger.Repository.Configured = true;
            // The threshold is set on the whole repository, so Debug events from every logger in
            // it are dropped, not just this one's.
            hierarchy.Threshold = log4net.Core.Level.Info;
            logger.Level = log4net.Core.Level.Info;
            _log = new LogImpl(logger);
        }

        public Encoding Encoding { get; private set; }

        private IAppender CreateFileAppender(string fileName)
        {
            var appender = new log4net.Appender.RollingFileAppender();
            appender.Name = "dynamicFileAppender";
            appender.File = fileName;
            // MinimalLock opens the file only for each write, so other processes can append to the
            // same file between writes.
            appender.LockingModel = new log4net.Appender.FileAppender.MinimalLock();
            appender.AppendToFile = true;
            // Once the file passes 50MB it is renamed to a numbered backup and a new one is
            // started; only up to 10 backups are kept, and StaticLogFileName keeps the active file
            // under the configured name.
            appender.RollingStyle = RollingFileAppender.RollingMode.Size;
            appender.MaxSizeRollBackups = 10;
            appender.MaximumFileSize = "50MB";
            appender.StaticLogFileName = true;
            appender.Layout = new PatternLayout("%date - %message%newline");
            appender.ActivateOptions();

            Encoding = appender.Encoding;

            return appender;
        }

        public void Write(string message, string installId = "", bool error = false)
        {
            if (_log == null)
            {
                return;
            }

            // An explicit installId takes precedence over the thread's. For example,
            // Write("saved", "A1") logs "A1 - saved".
            if (!string.IsNullOrEmpty(installId))
            {
                message = installId + " - " + message;
            }
            else if (!string.IsNullOrEmpty(SecurityToken.InstallIdFromThread()))
            {
                message = SecurityToken.InstallIdFromThread() + " - " + message;
            }
            if (error)
            {
                _log.Error(message);
            }
            else
            {
                _log.Info(message);
            }
        }
    }
}
