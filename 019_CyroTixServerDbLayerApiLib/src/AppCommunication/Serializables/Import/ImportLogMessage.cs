/*
 * A log entry for an import: a severity and its text. ImportDataContext uses it to pick a log file
 * label and to choose which entries go to the caller.
 */
using System;
using CyroTix.Framework.Serialization;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.Import
{
    [Serializable]
    [LanronoSerializable]
    public class ImportLogMessage
    {
        /// <summary>
        /// Lets serialization create an instance and then fill in the properties.
        /// </summary>
        public ImportLogMessage()
        {
        }

        public ImportLogMessage(ImportDataContext.LogSeverity severity, string message)
        {
            Severity = severity;
            Message = message;
        }

        public ImportDataContext.LogSeverity Severity { get; set; }


        public string Message { get; set; }
    }
}
