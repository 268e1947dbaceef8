/*
 * Runs async work on the thread pool with the SecurityToken taken from the caller's thread bound
 * around it. It also blocks on tasks so synchronous code can get their results.
 */
using System;
using System.Threading.Tasks;
using CyroTix.Framework.Session;

namespace CyroTix.Framework.Util
{
    public static class TaskUtil
    {
        public static Task<TResult> Run<TResult>(Func<Task<TResult>> action)
        {
            // The token is read on the calling thread, before the work moves to a pool thread, and
            // is bound only while action runs and is awaited. A null token binds nothing, since
            // using accepts null.
            var token = SecurityToken.FromThread();
            return Task.Run<TResult>(async () =>
            {
                using (token?.Bind(false))
                {
                    return await action();
                }
            });
        }

        public static TResult RunSync<TResult>(Task<TResult> task)
        {
            if (task.IsCompleted || task.IsCanceled)
            {
                // Result on a faulted or canceled task throws AggregateException.
                return task.Result;
            }
            // RunSynchronously throws for a task that was already started, as tasks from Task.Run
            // or TaskUtil.Run are, so those are waited on through Result.
            if (task.Status == TaskStatus.Created)
            {
                task.RunSynchronously();
            }
            return task.Result;            
        }

        public static void RunSync(Task task)
        {
            if (task.IsCompleted || task.IsCanceled)
            {
                return;
            }
            if (task.Status == TaskStatus.Created)
            {
                task.RunSynchronously();
            }
            else
            {
                // Wait blocks until the started task ends and rethrows its failure wrapped in
                // AggregateException.
                task.Wait();
            }
        }
    }
}
