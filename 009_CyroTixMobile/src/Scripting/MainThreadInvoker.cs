/*
 * Runs work on the UI thread. Init records the calling thread's id as the main thread. Run then
 * executes a not-yet-started task there, directly when already on that thread or through
 * Device.BeginInvokeOnMainThread otherwise. The task's result or exception is passed back through
 * a completion source. Init must be called once, on the main thread, before any Run.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace CyroTix.Mobile.Scripting
{
    public static class MainThreadInvoker
    {
        public static void Init()
        {
            Init(System.Environment.CurrentManagedThreadId);
        }

        public static Task<object> Run(Task<object> task)
        {
            // Callers await this source's task, because the work may run later on another thread.
            var taskCompletionSource = new TaskCompletionSource<object>();
            MainThreadInvoker.EnsureInvokeOnMainThread(() =>
            {
                try
                {
                    // A null task completes with a null result; a task that was already started
                    // throws here, and that exception faults the returned task.
                    task?.RunSynchronously();
                    taskCompletionSource.SetResult(task?.Result);
                }
                catch (Exception ex)
                {
                    taskCompletionSource.SetException(ex);
                }
            });
            return taskCompletionSource.Task;
        }

        /// <summary>
        /// int.MinValue marks that Init has not run yet.
        /// </summary>
        static int _mainThreadId = int.MinValue;
        static void Init(int mainThreadId)
        {
            if (_mainThreadId != int.MinValue) throw new NotSupportedException("you may call Init() only once");
            _mainThreadId = mainThreadId;
        }

        static bool IsOnMain
        {
            get
            {
                if (_mainThreadId == int.MinValue) throw new NotSupportedException("you have to call Init() first");
                return System.Environment.CurrentManagedThreadId == _mainThreadId;
            }
        }

        static void EnsureInvokeOnMainThread(Action action)
        {
            // On the main thread the action runs inline, so Run completes before it returns.
            if (IsOnMain)
                action();
            else
                Xamarin.Forms.Device.BeginInvokeOnMainThread(
                    action: action
                );
        }
    }
}
