/*
 * Keeps the process log in one XML file, Packages/editorLog.xml, under the data path of the
 * install id taken from the current thread's security token; the installId parameters play no part
 * in this. Every public method reads the whole file, and each mutator changes the list in memory
 * and then rewrites the file. Mutators run under one lock, so read-modify-write steps within an
 * instance do not interleave. A missing or unreadable file reads as null: queries treat that as
 * empty, and mutators other than AddLogItem treat it as nothing to do.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Serialization;
using CyroTix.Framework.Session;
using CyroTix.Package.ProcessLog;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.CoreApi.Lib;

namespace CyroTix.Package.Server
{
    public sealed class ProcessLogApi : IProcessLogApi
    {
        /// <summary>Lock object for the server.</summary>
        private readonly object _readWriteLock = new object();

        #region IProcessLogApi Members

        public List<ProcessLogItem> GetLogItems(string installId)
        {
            var log = ReadLogFile();
            // Each call deserializes the file anew, so changing the returned list does not affect
            // the stored log.
            return log == null ? new List<ProcessLogItem>() : log.Log;

        }

        public void AddLogItem(string installId, ProcessLogItem logItem)
        {
            lock (_readWriteLock)
            {
                // A new log is started when the file is missing or unreadable. An item already
                // present, compared by Equals, is not added a second time.
                var log = ReadLogFile() ?? new ProcessLog.ProcessLog { Log = new List<ProcessLogItem>() };

                if (log.Log.Any(i => i.Equals(logItem))) return;

                log.Log.Add(logItem);
                WriteLogFile(log);
            }
        }

        public void RemoveLogItem(string installId, ProcessLogItem logItem)
        {
            lock (_readWriteLock)
            {
                var log = ReadLogFile();
                if (log == null)
                    return;

                log.Log.Remove(logItem);
                WriteLogFile(log);
            }
        }

        public void RemoveLogItems(string installId, List<ProcessLogItem> logItems)
        {
            lock (_readWriteLock)
            {
                var log = ReadLogFile();
                if (log == null)
                    return;

                foreach (var item in logItems)
                    log.Log.Remove(item);

                WriteLogFile(log);
            }
        }

        public void RemoveLogItemsForPath(string path, bool removeUserItems = false)
        {
            lock (_readWriteLock)
            {
                var log = ReadLogFile();
                if (log == null)
                    return;
                int packageId;
                // A numeric path is treated as a package id, and the method removes every item
                // whose Path starts with "<id>," as well as every item with PackageLoopItems,
                // whatever its path. For example, "12" removes "12,3" but not "123,1". Any other
                // path removes only exact matches. User items stay unless removeUserItems is true.
                if (int.TryParse(path, out packageId))
                    if (removeUserItems)
                        log.Log.RemoveAll(l => l.Path.StartsWith(packageId + ",") || l.PackageLoopItems != null);
                    else
                        log.Log.RemoveAll(l => (l.Path.StartsWith(packageId + ",") ||
                                                l.PackageLoopItems != null) && !l.UserItem);
                else if (removeUserItems)
                    log.Log.RemoveAll(l => l.Path == path);
                else
                    log.Log.RemoveAll(l => l.Path == path && !l.UserItem);

                WriteLogFile(log);
            }
        }

        public void ReplaceLogItem(ProcessLogItem oldLogItem, ProcessLogItem newLogItem)
        {
            lock (_readWriteLock)
            {
                var log = ReadLogFile();
                if (log == null)
                    return;

                // The index is taken before the removal so the new item lands in the old one's
                // place: replacing b in [a,b,c] gives [a,new,c]. If the old item is absent, the
                // new item goes first.
                int indexOfOldLog = log.Log.IndexOf(oldLogItem);

                //try to remove item
                log.Log.Remove(oldLogItem);

                //if old item not found then add to first position
                if (indexOfOldLog == -1) indexOfOldLog = 0;

                log.Log.Insert(indexOfOldLog, newLogItem);

                WriteLogFile(log);
            }
        }

        public bool LogItemsExists(string installId)
        {
            var log = ReadLogFile();
            return log != null && log.Log.Count > 0;
        }

        public bool CheckLogItem(string installId, string path)
        {
            var log = ReadLogFile();
            return log != null && log.Log.Any(l => l.Path == path);
        }

        public bool CheckCriticalLogItem(string path)
        {
            var log = ReadLogFile();
            // True only when an item with exactly this path has the state Critical.
            return log != null && log.Log.Where(l => l.Path == path).Any(l => l.State == ProcessLogState.Critical);
        }

        public void ResetLogItems(string installId)
        {
            lock (_readWriteLock)
            {
                var log = ReadLogFile();
                if (log == null)
                    return;

                // Every item that is not a user item is dropped.
                var userItems = log.Log.Where(n => n.UserItem).ToList();
                log.Log = userItems;
                WriteLogFile(log);
            }
        }

        #endregion

        #region Private functions

        private ProcessLog.ProcessLog ReadLogFile()
        {
            lock (_readWriteLock)
            {
                string editorLog = Path.Combine(
                    CallableFactory.Call<IAdminApi>().GetDataPath(SecurityToken.InstallIdFromThread()), "Packages",
                    "editorLog.xml");
                // A missing file yields null rather than an empty log.
                if (!File.Exists(editorLog))
                    return null;

                ProcessLog.ProcessLog logFile = null;

                try
                {
                    logFile = XmlSerializerCache.DeserializeFromFile<ProcessLog.ProcessLog>(editorLog, null);
                }
                catch (Exception)
                {
                    // A read failure is logged and returns null, so a corrupt file looks like no
                    // log, and the next AddLogItem replaces it with a new log holding only that
                    // item.
                    LogWrapper.Write(@"cannot read Packages//editorLog.xml", LogCategories.Warning);
                }
                return logFile;
            }
        }

        private void WriteLogFile(ProcessLog.ProcessLog logFile)
        {
            lock (_readWriteLock)
            {
                var editorLog = Path.Combine(
                    CallableFactory.Call<IAdminApi>().GetDataPath(SecurityToken.InstallIdFromThread()), "Packages",
                    "editorLog.xml");
                try
                {
                    // The old file is deleted first. If the delete throws, the method returns
                    // without a message and the file keeps its previous content.
                    if (File.Exists(editorLog))
                        File.Delete(editorLog);
                }
                catch (Exception)
                {
                    return;
                }

                try
                {
                    XmlSerializerCache.SerializeToFile<ProcessLog.ProcessLog>(editorLog, logFile, null);
                }
                catch (Exception ex)
                {
                    // If serialization fails after the delete, the error is logged and the file
                    // may be left missing, which later reads treat as no log.
                    LogWrapper.LogException(ex, "Failed to write process log");
                }
            }
        }

        #endregion
    }
}
