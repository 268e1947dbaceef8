/*
 * Delegate signature receiving the originating TaskQueue and a task's Guid.
 */
namespace CyroTix.Server.DbLayer.Lib.Task
{
    using System;

    public delegate void TaskCompletedDelegated(TaskQueue source, Guid taskId);
}
