/*
 * Tests the task queue in memory and in its T_TASK table. The tests check where queued tasks land
 * when the table write fails, that waiting on a task that is already finished returns at once, and
 * that a runner taking tasks as fast as they are queued leaves no rows behind. The second and
 * third tests first create T_TASK in the demo database, since queuing there writes each task to
 * it. Two tests reach private TaskQueue members by reflection.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using CyroTix.Db.Connectionlib.Pool;
using CyroTix.Db.Connectionlib.RecordSet.DataSet;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.Server.DbLayer.Lib.ApiAdapter;
using CyroTix.Server.DbLayer.Lib.Task;
using CyroTix.Tests.Part008;
using CyroTix.Tests.Server;
using Xunit;
using Task = CyroTix.Server.DbLayer.Lib.Task.Task;

namespace CyroTix.Tests.Part020
{
    /// <summary>
    /// Shares the collection with the tests that swap the static container and change the demo
    /// database, so none of them runs in parallel with these.
    /// </summary>
    [Collection(UnityCollection.Name)]
    public class TaskQueueTests
    {
        [Fact]
        public void QueuedTasks_GoToTheEndOrTheFront_EvenWhenTheTableWriteFails()
        {
            // No database here: the queue starts empty, and each Queue throws after the task is in memory.
            var queue = TaskQueue.Instance("test020queue-" + Guid.NewGuid());
            // Three tasks that differ in their first argument, which FindTasks searches by below.
            var first = Task.CreateTask("a", "run", null, 0, 0, "", new Dictionary<string, object>());
            var last = Task.CreateTask("b", "run", null, 0, 0, "", new Dictionary<string, object>());
            var urgent = Task.CreateTask("c", "run", null, 0, 0, "", new Dictionary<string, object>());

            // first and last are added at the end and urgent at the front, so the order after the
            // loop is urgent, first, last.
            foreach (var (task, atFront) in new[] { (first, false), (last, false), (urgent, true) })
            {
                // The exception from the failing table write is ignored; the asserts below show
                // the task is already queued in memory by then.
                try { queue.Queue(task, atFront); } catch (Exception) { }
            }

            // All three tasks stay queued despite the failed writes.
            Assert.Equal(3, queue.Count);
            Assert.Same(urgent, queue.First());
            Assert.Same(last, queue.Last());
            Assert.Equal(new[] { last }, queue.FindTasks("b"));
        }

        [Fact]
        public void WaitForATaskThatHasRunAlready_IsTrueAtOnce()
        {
            using (var server = new DemoServer())
            {
                var token = server.SignIn();
                using (token.Bind())
                {
                    // The demo database has no table for the queue's tasks.
                    DbConnectionPool.Pool().ExecuteNonQuery(new Statement("CREATE TABLE T_TASK (ID UNIQUEIDENTIFIER, IDENT NVARCHAR(100), RULEID NVARCHAR(100), " +
                        "ERRORRULEID NVARCHAR(100), DESCRIPTION NVARCHAR(100), ARG NVARCHAR(MAX), CLIENT INT, PRIORITY INT, RETRYCOUNT INT)"), false);
                    // Queues a task for the rule 1.LibServer.Run and keeps its id for the wait
                    // below.
                    var id = TaskApi.Instance.QueueTask(null, "1.LibServer.Run", "mail", 1, "", 0, null);
                    // What the queue does once the task has run and its completion was signalled.
                    TaskQueue.Instance().RemoveTask(id);

                    // The wait runs on a pool thread, which binds the token for itself before
                    // calling.
                    var wait = System.Threading.Tasks.Task.Run(() =>
                    {
                        using (token.Bind())
                            return TaskApi.Instance.WaitForTask(null, id, 1000);
                    });
                    // The 30-second limit only guards the test. WaitForTask must return true
                    // rather than time out, because the task is no longer queued.
                    Assert.True(wait.Wait(TimeSpan.FromSeconds(30)));
                    Assert.True(wait.Result);
                }
            }
        }

        [Fact]
        public void TasksARunnerTakesAtOnce_LeaveNoRowInTheTable()
        {
            using (var server = new DemoServer())
            using (server.SignIn().Bind())
            {
                // Creates the table that the queue writes each task to.
                DbConnectionPool.Pool().ExecuteNonQuery(new Statement("CREATE TABLE T_TASK (ID UNIQUEIDENTIFIER, IDENT NVARCHAR(100), RULEID NVARCHAR(100), " +
                    "ERRORRULEID NVARCHAR(100), DESCRIPTION NVARCHAR(100), ARG NVARCHAR(MAX), CLIENT INT, PRIORITY INT, RETRYCOUNT INT)"), false);
                var queue = TaskQueue.Instance();
                // DequeueAndProcess is private; each reflected call passes a handler that counts
                // the tasks it runs.
                var dequeue = typeof(TaskQueue).GetMethod("DequeueAndProcess", BindingFlags.Instance | BindingFlags.NonPublic);
                var done = 0;
                // A runner that is free takes each task as soon as it is queued, runs it and deletes its row.
                var runner = System.Threading.Tasks.Task.Run(() =>
                {
                    // done is shared with the queuing loop, so it is read with Volatile and
                    // increased with Interlocked; the runner stops after 20 tasks.
                    while (Volatile.Read(ref done) < 20)
                        dequeue.Invoke(queue, new object[] { (Action<Task>)(t => Interlocked.Increment(ref done)) });
                });

                for (var i = 0; i < 20; i++)
                {
                    queue.Queue(Task.CreateTask("t" + i, "run", null, 0, 1, "", new Dictionary<string, object>()));
                    // The next task is queued only once the previous one was processed, so the
                    // runner takes each task right after its row was written.
                    SpinWait.SpinUntil(() => Volatile.Read(ref done) > i);
                }
                Assert.True(runner.Wait(TimeSpan.FromSeconds(30)));

                // No row may remain: the row of each processed task was deleted, even though the
                // runner took it straight after queuing.
                using (var set = DbConnectionPool.Pool().ExecuteQuery<DataSetRecordSet>(new Statement("SELECT COUNT(*) FROM T_TASK"), false, false))
                    Assert.Equal(0, Convert.ToInt32(set.Val2Str(0, 0)));
            }
        }
    }
}
