/*
 * Keeps an in-memory list of log entries for each install id, with one manager per id held in a
 * static dictionary. Instance finds or creates that manager. LogException wraps an
 * AppRuntimeException in an ErrorEntry and passes it to Log, which appends it under a writer lock.
 * RetrieveErrorList copies the list under a reader lock.
 */
using System.Collections.Generic;
using ZalroNor.Error.Impl;
using CyroTix.Framework.Session;
using System.Threading;

namespace ZalroNor.Error
{
    public class AppRuntimeErrorManager
    {
        readonly List<IErrorLogEntry> _errorLog = new List<IErrorLogEntry>();
        /// <summary>
        /// Each lock call waits at most 1000 ms, and ReaderWriterLock throws ApplicationException
        /// when that time runs out.
        /// </summary>
        readonly ReaderWriterLock _errorLogLock = new ReaderWriterLock();


        public AppRuntimeErrorManager(string installId)
        {

        }

        public IErrorLogEntry[] RetrieveErrorList()
        {

            // Reads under _errorLogLock, like Log.
            _errorLogLock.AcquireReaderLock(1000);
            try
            {
                // ToArray returns a copy, so callers can iterate it after the lock is released
                // while new entries keep arriving.
                return _errorLog.ToArray();
            }
            finally
            {
                _errorLogLock.ReleaseReaderLock();
            }
        }

        #region construction

        static readonly ReaderWriterLock InstanceLock = new ReaderWriterLock();
        static readonly Dictionary<string, AppRuntimeErrorManager> InstanceDictionary =
                                        new Dictionary<string, AppRuntimeErrorManager>();

        public static AppRuntimeErrorManager Instance(string installId = null)
        {
            // With no id given, the install id of the current thread's security token picks the
            // manager.
            installId = installId ?? SecurityToken.FromThread().InstallId;

            InstanceLock.AcquireReaderLock(1000);

            AppRuntimeErrorManager ret;

            if (InstanceDictionary.TryGetValue(installId, out ret))
            {
                InstanceLock.ReleaseReaderLock();
                return ret;
            }

            InstanceLock.ReleaseReaderLock();


            ret = new AppRuntimeErrorManager(installId);

            InstanceLock.AcquireWriterLock(1000);

            // The indexer replaces any manager stored under this id since the read check, where
            // Add would throw instead.
            InstanceDictionary[installId] = ret;

            InstanceLock.ReleaseWriterLock();

            return ret;
        }
        #endregion

        public void LogException(AppRuntimeException e) {

            Log( new ErrorEntry( e ) );
        }

        public void Log(IErrorLogEntry entry)
        {
            _errorLogLock.AcquireWriterLock(1000);
            _errorLog.Add(entry);

            _errorLogLock.ReleaseWriterLock();
        }
    }
}
