using System;
using System.Collections.Generic;
using System.Data;
using System.Security;
using CyroTix.Server.DbLayer.Lib.ApiAdapter;
using CyroTix.Server.DbLayer.Lib.Task;
using CyroTix.Server.Network.Lib;
using Xunit;
using Task = CyroTix.Server.DbLayer.Lib.Task.Task;

namespace CyroTix.Tests.Part020
{
    public class TaskTests
    {
        private static Dictionary<string, object> Args() => new Dictionary<string, object> { { "count", 3 }, { "name", "abc" } };

        [Fact]
        public void CreateTask_CapsRetriesAtTen_AndEmptiesNullDescription()
        {
            // 25 retries are capped at 10, and a null description is stored as "".
            var task = Task.CreateTask("ident", "1.LibServer.Run", "1.LibServer.Err", 25, 2, null, Args());

            Assert.Equal(10, task.RetryCount);
            Assert.Equal("", task.Description);
            Assert.Equal(3, task.GetArgument("count"));
            // An argument name that is not there reads as null, not an exception.
            Assert.Null(task.GetArgument("missing"));
        }

        [Fact]
        public void CreateTask_RejectsEmptyIdentOrRule_AndUnsupportedArguments()
        {
            // An empty ident, a null rule or an argument of an unsupported type such as a list
            // each throw ArgumentException.
            Assert.Throws<ArgumentException>(() => Task.CreateTask("", "r", null, 1, 0, "", Args()));
            Assert.Throws<ArgumentException>(() => Task.CreateTask("i", null, null, 1, 0, "", Args()));
            Assert.Throws<ArgumentException>(() => Task.CreateTask("i", "r", null, 1, 0, "", new Dictionary<string, object> { { "list", new List<int>() } }));
        }

        [Fact]
        public void RequeueUsesOneRetry_ErrorTaskRunsTheErrorRuleWithoutRetries()
        {
            var task = Task.CreateTask("ident", "run", "onError", 3, 1, "d", Args());

            // The requeued task has its own Id and one retry fewer, 3 - 1 = 2, and keeps the rule.
            var requeued = task.CreateRequeueTask();
            var error = task.CreateErrorTask();

            Assert.NotEqual(task.Id, requeued.Id);
            Assert.Equal(2, requeued.RetryCount);
            Assert.Equal("run", requeued.RuleId);
            Assert.Equal("onError", error.RuleId);
            // The error task runs the error rule with no error rule of its own and no retries, so
            // it cannot chain further.
            Assert.Null(error.ErrorRuleId);
            Assert.Equal(0, error.RetryCount);
        }

        [Fact]
        public void StoredRow_ReadsBackAsTheSameTask()
        {
            var task = Task.CreateTask("ident", "run", null, 4, 7, "desc", Args());
            var statement = TaskSeralizer.ToStatement(task);

            Assert.StartsWith("INSERT INTO T_TASK(", statement.Sql);
            // Builds a row as a query on T_TASK would return it. Columns are named in upper case,
            // while parameters are keyed in lower case. Null parameters go in as DBNull in string
            // columns.
            var table = new DataTable();
            foreach (var name in new[] { "ID", "IDENT", "RULEID", "ERRORRULEID", "DESCRIPTION", "ARG", "CLIENT", "PRIORITY", "RETRYCOUNT" })
                table.Columns.Add(name, statement.Parameter[name.ToLowerInvariant()]?.GetType() ?? typeof(string));
            var row = table.NewRow();
            foreach (DataColumn column in table.Columns)
                row[column] = statement.Parameter[column.ColumnName.ToLowerInvariant()] ?? DBNull.Value;
            table.Rows.Add(row);

            var read = TaskSeralizer.FromRow(row);

            Assert.Equal(task.Id, read.Id);
            Assert.Equal(7, read.Client);
            Assert.Equal(4, read.RetryCount);
            Assert.Null(read.ErrorRuleId);
            Assert.Equal("abc", read.GetArgument("name"));
            // Compared through Convert.ToInt64, so the test holds for whatever integer type the
            // stored argument reads back as.
            Assert.Equal(3L, Convert.ToInt64(read.GetArgument("count")));
        }

        [Fact]
        public void OnlyLibServerRulesPassTheServerRuleGuard()
        {
            // Only a number, then ".LibServer.", then a name passes.
            Assert.True(RecordApiGuard.ValidServerRuleId("12.LibServer.Foo"));
            Assert.False(RecordApiGuard.ValidServerRuleId("12.LibClient.Foo"));
            Assert.False(RecordApiGuard.ValidServerRuleId("x12.LibServer"));

            // OldApi is global; it is saved and restored so other tests see its earlier value.
            var old = NetworkFlags.OldApi;
            try
            {
                NetworkFlags.OldApi = false;
                // With OldApi off, a rule id outside that pattern throws SecurityException; with
                // it on, the same id passes.
                Assert.Throws<SecurityException>(() => RecordApiGuard.SecureServerRuleId("Data.Saved"));
                NetworkFlags.OldApi = true;
                RecordApiGuard.SecureServerRuleId("Data.Saved");
            }
            finally
            {
                NetworkFlags.OldApi = old;
            }
        }
    }
}
