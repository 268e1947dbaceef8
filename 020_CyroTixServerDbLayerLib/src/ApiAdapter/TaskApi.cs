using System;
using System.Collections.Generic;
using System.Threading;
using ZalroNor.Context;
using CyroTix.Db.Connectionlib.Pool;
using CyroTix.Db.Connectionlib.RecordSet.DataSet;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.Framework.Session;
using CyroTix.Server.Network.Lib.Dispatcher;
using CyroTix.Server.Configuration.Lib;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.DbLayer.Lib.Task;
using CyroTix.Toolkit.Consts;

namespace CyroTix.Server.DbLayer.Lib.ApiAdapter
{
	public class TaskApi : ITaskApiScripting
	{
		public static readonly ITaskApiScripting Instance = new TaskApi();
		public Guid QueueTask(IAppContext context, String ruleId, String ident, int client, string description, int retryCount, String errorRuleId, params KeyValuePair<System.String, Object>[] arguments)
		{
			// A client of zero or less means the client of the current thread's security token. A
			// negative retryCount is clamped to 0.
			client = client <= 0 ? SecurityToken.FromThread().ClientId : client;
			retryCount = retryCount < 0 ? 0 : retryCount;
			Dictionary<System.String, System.Object> args = new Dictionary<System.String, System.Object>();
			foreach (KeyValuePair<System.String, System.Object> arg in arguments)
			{
				// If the same key appears more than once, the last value wins.
				args[arg.Key] = arg.Value;
			}
			// An empty errorRuleId, or the literal "'()", means there is no error rule.
			if (String.IsNullOrEmpty(errorRuleId) || errorRuleId == "'()")
			{
				errorRuleId = null;
			}
			var task = Task.Task.CreateTask(ident, ruleId, errorRuleId, retryCount, client, description, args);
			TaskQueue.Instance().Queue(task, false);
			return task.Id;
		}

		public Boolean WaitForTask(IAppContext context, Guid taskId, int timeout)
		{
			// A timeout of 0 means wait as long as possible.
			if (timeout == 0)
			{
				timeout = Int32.MaxValue;
			}
			// Any timeout below 5 minutes (300000 ms) is raised to 5 minutes. For example, 1000
			// becomes 300000.
			timeout = Math.Max(5 * 60 * 1000, timeout);
			ManualResetEvent rset = new ManualResetEvent(false);
			CyroTix.Server.DbLayer.Lib.Task.TaskCompletedDelegated taskCompleted = (CyroTix.Server.DbLayer.Lib.Task.TaskQueue source, Guid id) =>
			{
				if (id == taskId)
				{
					rset.Set();
				}
			};
			// The handler is attached only when waiting starts. A task's T_TASK row is deleted only
			// after its completion was signalled: with no row left it has finished before this point
			// (or was never queued), and no event will come.
			TaskQueue.Instance().OnTaskComplete += taskCompleted;
			var stored = DbConnectionPool.Pool().ExecuteQuery<DataSetRecordSet>(new Statement("SELECT id FROM T_TASK WHERE id = @id", new Dictionary<string, object> { { "id", taskId } }));
			if (stored.Tables[0].Rows.Count == 0)
			{
				rset.Set();
			}
			// Returns true if completion of this task id was signalled within the timeout, or had come already.
			Boolean ret = rset.WaitOne(timeout);
			TaskQueue.Instance().OnTaskComplete -= taskCompleted;
			return ret;
		}
		public bool RemoveTask(IAppContext context, Guid taskId)
		{
			return TaskQueue.Instance().RemoveTask(taskId);
		}
	}
}
