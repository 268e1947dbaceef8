/*
 * Keeps a per-install priority queue of tasks in a sorted dictionary keyed by Priority and mirrors
 * it in the T_TASK table. Instance returns one queue per install id, creating it on first use by
 * loading existing rows in priority order. Queue assigns a key before the first or after the last
 * entry, writes the row and sets a manual-reset event. Runner threads block in WaitForTask and
 * then call DequeueAndProcess. That method takes the lowest key under the write lock, runs the
 * callback, raises OnTaskComplete and finally deletes the task from memory and the table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using CyroTix.DBLayer.Traditional.API;
using CyroTix.Db.Connectionlib.Pool;
using CyroTix.Db.Connectionlib.RecordSet.DataSet;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.Framework.Collection;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Session;
using CyroTix.Toolkit.Util.Performance;

namespace CyroTix.Server.DbLayer.Lib.Task
{

    public class TaskQueue
    {
        /// <summary>
        /// Holds one queue per install id, shared across threads; Instance fills it lazily and
        /// AllTasks reads it.
        /// </summary>
        private static readonly ThreadSafeDictionary<string, TaskQueue> InstallIdCache =
            new ThreadSafeDictionary<string, TaskQueue>();

        /// <summary>
        /// Raised with the task id only after the process callback returns; exceptions from
        /// handlers are logged and swallowed.
        /// </summary>
        public event TaskCompletedDelegated OnTaskComplete;

        /// <summary>
        /// Lower keys are dequeued first; keys can be negative after inserts at the beginning.
        /// </summary>
        private readonly ThreadSafeSortedDictionary<int, Task> _taskQueue = new ThreadSafeSortedDictionary<int, Task>();

        /// <summary>
        /// Manual-reset, so it stays set and wakes every waiting runner while tasks remain; it is
        /// reset only when a dequeue finds or leaves the queue empty.
        /// </summary>
        private readonly ManualResetEvent _taskInQueue = new ManualResetEvent(false);

        private readonly string _installId;

        private TaskQueue(string installId)
        {
            _installId = installId;

            // If loading fails, the error is logged and the queue starts empty rather than failing
            // Instance.
            try
            {
                var dbPool = DbConnectionPool.Pool(_installId);
                var dataSet = (DataSet) dbPool.ExecuteQuery<DataSetRecordSet>(new Statement("SELECT * FROM T_TASK ORDER BY priority"));
                
                foreach (DataRow row in dataSet.Tables[0].Rows)
                {
                    var task = TaskSeralizer.FromRow(row);
                    // The event is not set after loading, so rows loaded here wake no runner until
                    // Queue or SignalTask is called.
                    _taskQueue[task.Priority] = task;
                }
            }
            catch (Exception e)
            {
                LogWrapper.LogException(e, "unable to load existings task: " + _installId + " from T_TASK", LogCategories.Info);
            }
        }

        public int Count
        {
            get { return _taskQueue.Count; }
        }

        public static Dictionary<string, Task[]> AllTasks()
        {
            var result = new Dictionary<string, Task[]>();

            // Keys are copied to an array first; a queue missing on lookup is skipped.
            foreach (var installId in InstallIdCache.Keys.ToArray())
            {

                var q = InstallIdCache.TryGetValueOrDefault(installId, null);
                if (q != null)
                    result[installId] = q.FindTasks(null);
            }

            return result;
        }
        
        public Task[] FindTasks(string ident)
        {
            var result = new List<Task>();

            if (string.IsNullOrEmpty(ident))
            {
                // Keys are copied first; a task dequeued meanwhile comes back null and is skipped.
                foreach (var key in _taskQueue.Keys.ToArray())
                {
                    var val = _taskQueue.TryGetValueOrDefault(key, null);
                    if(val != null)
                        result.Add(val);
                }
            }
            else
            {
                foreach (var key in _taskQueue.Where(((arg1, val) => val.Ident == ident)))
                {
                    var val = _taskQueue.TryGetValueOrDefault(key, null);
                    if(val != null)
                        result.Add(val);
                }
            }

            return result.ToArray();
        }

        //For runner threads
        internal void WaitForTask()
        {
            // Returning does not guarantee a task is still queued; DequeueAndProcess returns
            // quietly when it finds nothing.
            _taskInQueue.WaitOne();
        }

        //For runner threads
        internal void SignalTask()
        {
            // Sets the event without adding a task; a runner that then finds the queue empty
            // resets it.
            _taskInQueue.Set();
        }

        internal void DequeueAndProcess(Action<Task> processCallback)
        {
            // Under the write lock, removal and the event reset happen together, so a concurrent
            // Queue cannot set the event between them and be lost.
            var task = _taskQueue.WriteLock(() =>
            {
                if (_taskQueue.Count == 0)
                {
                    _taskInQueue.Reset();
                    return null;
                }

                // The first entry has the lowest key, so tasks inserted at the beginning run
                // before appended ones.
                var min = _taskQueue.First();
                _taskQueue.Remove(min.Key);

                if (_taskQueue.Count == 0)
                {
                    _taskInQueue.Reset();
                }

                return min.Value;
            });

            if(task == null)
                return;

            // The callback's exception propagates to the runner and skips OnTaskComplete, but the
            // finally block still deletes the row.
            try
            {
                using (new AppWatch(AppCounter.TaskProcessedTime, AppCounter.TaskProcessedCount))
                {
                    processCallback(task);
                }

                try
                {
                    OnTaskComplete?.Invoke(this, task.Id);
                }
                catch (Exception e)
                {
                    LogWrapper.LogException(e, "error while processing OnTaskComplete", LogCategories.Info);
                }
            }
            finally
            {
                // The in-memory entry is already gone, so this mainly deletes the T_TASK row.
                RemoveTask(task.Id);
            }
        }

        public void Queue(Task task, bool insertAtBeginning = false)
        {
            AppStatistics.Increment(AppCounter.TaskQueuedCount);

            _taskQueue.WriteLock(() =>
            {
                // With keys 3..7, appending gives 8 and inserting at the beginning gives 2; on an
                // empty queue both give 0 (-1+1 and 1-1).
                var at = insertAtBeginning ?  _taskQueue.FirstKeyOrDefault(1) - 1 : _taskQueue.LastKeyOrDefault(-1) + 1;
                _taskQueue[at] = task;
                // Set before serializing so the row carries the same priority as the in-memory
                // key.
                task.Priority = at;

                // Runners are woken before the row is written, but take the task only once the
                // write lock is released, so its row is in T_TASK before a runner deletes it. A
                // failing insert throws after the task is already queued in memory.
                _taskInQueue.Set();

                var statement = TaskSeralizer.ToStatement(task);
                var dbPool = DbConnectionPool.Pool(_installId);
                dbPool.ExecuteNonQuery(statement);
                return true;
            });
        }

        public Task First()
        {
            // Returns null when the queue is empty; Last behaves the same.
            return _taskQueue.FirstValueOrDefault(null);
        }

        public Task Last()
        {
            return _taskQueue.LastValueOrDefault(null);
        }
        
        /// <summary>
        /// Clears memory first, then deletes every row in this install's T_TASK.
        /// </summary>
        public void RemoveAll()
        {
            _taskQueue.Clear();
            var statement = new Statement("DELETE FROM T_TASK");
            var dbPool = DbConnectionPool.Pool(_installId);
            dbPool.ExecuteNonQuery(statement);
        }

        /// <summary>
        /// Removes by id with a linear scan. The row delete runs even when nothing matched in
        /// memory, which is how dequeued tasks lose their rows. Errors are logged and return false.
        /// </summary>
        public bool RemoveTask(Guid g)
        {
            try
            {
                var success = _taskQueue.WriteLock(() =>
                {
                    // Returning right after Remove stops enumerating a collection that has just
                    // been changed.
                    foreach (var key in _taskQueue.Keys)
                    {
                        if (_taskQueue[key].Id == g)
                        {
                            _taskQueue.Remove(key);
                            return true;
                        }
                    }

                    return false;
                });

                var statement = new Statement("DELETE FROM T_TASK WHERE id = @id", new Dictionary<string, object>
                {
                    {"id", g},
                });

                var dbPool = DbConnectionPool.Pool(_installId);
                dbPool.ExecuteNonQuery(statement, false);

                return success;
            }
            catch (Exception e)
            {
                LogWrapper.LogException(e, "unable to remove task: " + g, LogCategories.Info);
                return false;
            }
        }

        public static TaskQueue Instance(string installId = null)
        {
            // A null install id falls back to the install id of the thread's security token.
            installId = installId ?? SecurityToken.FromThread().InstallId;

            // The first call for an install id runs the constructor, which loads that install's
            // T_TASK rows.
            return InstallIdCache.TryGetValueOrCreate(installId, () => new TaskQueue(installId));
        }
    }
}
