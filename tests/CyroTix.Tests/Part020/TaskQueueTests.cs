using System;
using System.Collections.Generic;
using CyroTix.Server.DbLayer.Lib.Task;
using Xunit;
using Task = CyroTix.Server.DbLayer.Lib.Task.Task;

namespace CyroTix.Tests.Part020
{
    public class TaskQueueTests
    {
        [Fact]
        public void QueuedTasks_GoToTheEndOrTheFront_EvenWhenTheTableWriteFails()
        {
            // No database here: the queue starts empty, and each Queue throws after the task is in memory.
            var queue = TaskQueue.Instance("test020queue-" + Guid.NewGuid());
            var first = Task.CreateTask("a", "run", null, 0, 0, "", new Dictionary<string, object>());
            var last = Task.CreateTask("b", "run", null, 0, 0, "", new Dictionary<string, object>());
            var urgent = Task.CreateTask("c", "run", null, 0, 0, "", new Dictionary<string, object>());

            // The exception from the table write is swallowed; only the in-memory order is
            // checked.
            foreach (var (task, atFront) in new[] { (first, false), (last, false), (urgent, true) })
            {
                try { queue.Queue(task, atFront); } catch (Exception) { }
            }

            Assert.Equal(3, queue.Count);
            // The task queued with atFront lands ahead of the two appended before it; FindTasks
            // matches by ident.
            Assert.Same(urgent, queue.First());
            Assert.Same(last, queue.Last());
            Assert.Equal(new[] { last }, queue.FindTasks("b"));
        }
    }
}
