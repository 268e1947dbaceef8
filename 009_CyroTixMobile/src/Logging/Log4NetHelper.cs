/*
 * Sets up log4net once per process from an embedded XML configuration, then points every file
 * appender at mobileLog.txt in a platform-specific folder. The redirection runs only after the
 * repository is configured and Log4NetLogger is reinitialised, so Init must have run before file
 * output lands in that folder.
 */
using System;
using System.IO;
using System.Reflection;
using log4net;
using CyroTix.Toolkit.Logging;
using Xamarin.Forms;

namespace CyroTix.Mobile.Logging
{
    public static class Log4NetHelper
    {
        static string documentsPath;
        static bool _isInitialized;
        public static void Init()
        {
            // The flag is set before any work, so a later call returns at once even if the first
            // call threw part way through.
            if (_isInitialized) return;
            _isInitialized = true;

            using (var stream = typeof(Log4NetHelper).GetTypeInfo().Assembly.GetManifestResourceStream("CyroTix.Mobile.Logging.Log4NetMobileConfiguration.xml"))
            {
                log4net.Config.XmlConfigurator.Configure(LogManager.CreateRepository("log4net-default-repository"), stream);
                LogManager.GetCurrentLoggers("log4net-default-repository");
            }

            Log4NetLogger.ReinitLogger();

            documentsPath = getPlatformDocumentsPath();

            foreach (var repository in LogManager.GetAllRepositories())
            {
                foreach (var appender in repository.GetAppenders())
                {
                    // ActivateOptions is what makes the new File path take effect; without it the
                    // appender keeps writing to the configured file.
                    if (appender is log4net.Appender.FileAppender)
                    {
                        (appender as log4net.Appender.FileAppender).File = System.IO.Path.Combine(documentsPath, "mobileLog.txt");
                        (appender as log4net.Appender.FileAppender).ActivateOptions();
                    }
                }
            }
        }

        static string getPlatformDocumentsPath()
        {
            // iOS and Android use the personal documents folder; UWP and every other platform use
            // a Logs subfolder of local application data, ending in a backslash that Path.Combine
            // accepts.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

                case Device.Android:
                return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

                case Device.UWP:
                return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Logs\";

                default:
                return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Logs\";
            }
        }
    }
}
